/*
 * Tracks the player's bank buildings and the crates placed in them. BankFacade loads the bank game
 * items once and builds one BankDataInfo per bank id into a shared cache, which every lookup fills
 * and reuses. It also keeps the selected bank and a pending defender list edited through
 * SetDefender and UnsetDefender, which announce changes by messages. BankDataInfo pairs a bank
 * game item with the player's inventory item, finds the crate stored in or contested at that bank,
 * and derives the slot status from crate state, contest state, ownership and server time. It also
 * requests assigning a new crate with its defenders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public class BankFacade
    {
        /// <summary>
        /// Only stored and broadcast here through DefendersListOrder; nothing in this facade sorts
        /// by it.
        /// </summary>
        public enum ESortingOptions
        {
            Power,
            Rank,
            LevelUp,
            TuneUp,
            Rarity
        }

        /// <summary>
        /// Player item ids of the chosen defenders, in the order added; the 4 is only an initial
        /// capacity, and the real cap comes from the battle config in SetDefender.
        /// </summary>
        public List<string> Defenders { get; private set; }

        /// <summary>
        /// Fetched once in the constructor, so every lookup below works over this fixed set of bank
        /// game items.
        /// </summary>
        private readonly List<GIBankBuilding> _banks;
        /// <summary>
        /// Keyed by bank game item id; each lookup adds missing entries, so repeated calls hand
        /// back the same BankDataInfo instance.
        /// </summary>
        private readonly Dictionary<string, BankDataInfo> _banksData;
        /// <summary>
        /// Starts as the first available bank, which is null when the player owns none at their
        /// level.
        /// </summary>
        private BankDataInfo _currentBank;
        private readonly InventoryFacade _inventory;

        private ESortingOptions _currSortOption;

        public ESortingOptions DefendersListOrder
        {
            get { return _currSortOption; }
            // The message is raised on every set, even when the value does not change.
            set
            {
                _currSortOption = value;
                MessageRouter.RaiseMessage(new CharacterListSortOption() {Option = value});
            }
        }

        public BankFacade()
        {
            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            Defenders = new List<string>(4);
            _banks = gameItemFacade.GetGameItemsByType<GIBankBuilding>(GameItemType.BuildingBank);
            _inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            _banksData = new Dictionary<string, BankDataInfo>();

            // Must run after _inventory is assigned, because GetAvailableBanks reads the player's
            // level from it.
            _currentBank = GetAvailableBanks().FirstOrDefault();
        }

        public BankDataInfo GetBankById(string bankId)
        {
            BankDataInfo bankData;
            // On a miss the entry is built from the matching game item and cached under the
            // requested id.
            if (!_banksData.TryGetValue(bankId, out bankData))
            {
                bankData = new BankDataInfo(_banks.FirstOrDefault(i => i.Id == bankId));
                _banksData[bankId] = bankData;
            }

            return bankData;
        }

        public BankDataInfo GetBankByPlayerId(string bankPlayerId)
        {
            // Searches only entries already cached, and PlayerItemId reads the stored player item
            // without loading it, so a bank not yet cached, or whose player item was not found,
            // gives null.
            return _banksData.FirstOrDefault(i => i.Value.PlayerItemId == bankPlayerId).Value;
        }

        /// <summary>
        /// Cached entries are checked first and the first one listing the region wins.
        /// </summary>
        public BankDataInfo GetBankByRegionId(string regionId)
        {
            BankDataInfo bankDataInfo = null;
            foreach (var d in _banksData)
            {
                if (d.Value.RegionsIds.Contains(regionId))
                {
                    bankDataInfo = d.Value;
                    break;
                }
            }


            // On a miss, the first game item listing the region is wrapped and cached under that
            // bank's own id, not the region id.
            if (bankDataInfo == null)
            {
                bankDataInfo = new BankDataInfo(_banks.FirstOrDefault(i => i.RelatedRegionList.Contains(regionId)));
                _banksData.Add(bankDataInfo.Id, bankDataInfo);
            }

            return bankDataInfo;
        }

        /// <summary>
        /// Allocating wrapper over the NonAlloc version; a forcePlayerLevel of 0 means the player's
        /// current level.
        /// </summary>
        public List<BankDataInfo> GetAvailableBanks(int forcePlayerLevel = 0)
        {
            List<BankDataInfo> list = new List<BankDataInfo>();
            GetAvailableBanksNonAlloc(list, forcePlayerLevel);
            return list;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it. Example: player level 5 with banks
        /// requiring 1, 5 and 8 considers the first two, and adds only those the player owns.
        /// </summary>
        public void GetAvailableBanksNonAlloc(List<BankDataInfo> list, int forcePlayerLevel = 0)
        {
            if (forcePlayerLevel == 0)
            {
                forcePlayerLevel = _inventory.PlayerExperience.Level;
            }

            for (var i = 0; i < _banks.Count; ++i)
            {
                var bank = _banks[i];

                if (bank.RequiredPlayerLevel <= forcePlayerLevel)
                {
                    BankDataInfo b;
                    if (!_banksData.TryGetValue(bank.Id, out b))
                    {
                        b = new BankDataInfo(bank);
                        _banksData.Add(bank.Id, b);
                    }

                    // Reading PlayerItem retries the inventory lookup when no player item was
                    // found before, so a bank gained since caching can now be included.
                    if (b.PlayerItem != null)
                    {
                        list.Add(b);
                    }
                }
            }
        }

        /// <summary>
        /// Returns every bank in _banks order, regardless of level or ownership, creating cache
        /// entries as needed.
        /// </summary>
        public List<BankDataInfo> GetAllBanks()
        {
            var list = new List<BankDataInfo>();
            for (var i = 0; i < _banks.Count; ++i)
            {
                var bank = _banks[i];

                BankDataInfo b;
                if (!_banksData.TryGetValue(bank.Id, out b))
                {
                    _banksData.Add(bank.Id, new BankDataInfo(bank));
                }

                list.Add(_banksData[bank.Id]);
            }

            return list;
        }

        /// <summary>
        /// Same as GetAllBanks but appends to the caller's list, which is not cleared first.
        /// </summary>
        public void GetAllBanksNonAlloc(List<BankDataInfo> list)
        {
            for (var i = 0; i < _banks.Count; ++i)
            {
                BankDataInfo b;
                if (!_banksData.TryGetValue(_banks[i].Id, out b))
                {
                    b = new BankDataInfo(_banks[i]);
                    _banksData.Add(_banks[i].Id, b);
                }

                list.Add(b);
            }
        }

        /// <summary>
        /// Each bank yields exactly one slot, so the result has one entry per bank.
        /// </summary>
        public List<BankCrateSlot> GetBankSlots()
        {
            return GetAllBanks().SelectMany(bank => bank.CrateSlots()).ToList();
        }

        /// <summary>
        /// Status is computed per slot, so this reflects server time at the moment of the call.
        /// </summary>
        public List<BankDataInfo> GetBanksBySlotStatus(BankSlotStatus status)
        {
            return GetAllBanks().Where(bank => bank.CrateSlots().Any(slot => slot.Status == status)).ToList();
        }

        /// <summary>
        /// Reselecting the current bank succeeds without any lookup; otherwise only a bank the
        /// player owns can be selected, and on false the selection is left unchanged.
        /// </summary>
        public bool SelectBank(string itemId)
        {
            if (_currentBank != null && _currentBank.Id == itemId)
            {
                return true;
            }

            var bankData = GetBankById(itemId);
            if (bankData == null || bankData.PlayerItem == null)
            {
                return false;
            }

            _currentBank = bankData;
            return true;
        }

        public BankDataInfo GetSelectedBank()
        {
            return _currentBank;
        }

        /// <summary>
        /// Sums defenders over assigned crates in the inventory. The player's own crates count
        /// their OwnerInfo defenders; other players' crates count their ContestantInfo defenders,
        /// unless that crate is already ready to open, in which case it is skipped.
        /// </summary>
        public int GetDenfendersCount()
        {
            var defenders = 0;


            var crates = _inventory.GetItemsByType(EPlayerItemType.Crate);
            for (var i = 0; i < crates.Count; i++)
            {
                var playerItemBoost = crates[i] as PlayerItemCrate;
                if (playerItemBoost != null && playerItemBoost.State == ECrateState.Assigned)
                {
                    // Example: another player's crate whose ReadyAtMillis is at or before server
                    // time is skipped, but the player's own ready crate with 3 defenders still
                    // adds 3.
                    if (playerItemBoost.ReadyAtMillis <= ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime() &&
                        playerItemBoost.OwnerId != AccountSystem.Instance.Owner)
                    {
                        continue;
                    }

                    defenders += AccountSystem.Instance.Owner == playerItemBoost.OwnerId?
                        playerItemBoost.OwnerInfo.Defenders.Count : playerItemBoost.ContestantInfo.Defenders.Count;
                }
            }

            return defenders;
        }

        public void ClearDefenders()
        {
            Defenders.Clear();
        }

        /// <summary>
        /// Ignored when the team is full or the character is already chosen. Example: with
        /// MaxCharactersPerTeam 3 and three ids held, a fourth call changes nothing and raises no
        /// message.
        /// </summary>
        public void SetDefender(CharacterDataInfo character)
        {
            var battleConfig = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
            if (Defenders.Count >= battleConfig.BattleConfig.MaxCharactersPerTeam ||
                Defenders.Contains(character.PlayerItem.PlayerItemId))
            {
                return;
            }

            Defenders.Add(character.PlayerItem.PlayerItemId);
            MessageRouter.RaiseMessage(new NewDefenderMessage() {Defender = new LocalTownRaidCharAttribs(character)});
        }

        public void UnsetDefender(LocalTownRaidCharAttribs character)
        {
            // The message is raised only when the id was actually in the list.
            if (Defenders.Remove(character.PlayerItemId))
            {
                MessageRouter.RaiseMessage(new DefenderRemovedMessage() {Defender = character});
            }
        }
    }

    /// <summary>
    /// View of one bank for the screens: its game item, the player's bank item, the crate tied to
    /// it, and the status derived from both.
    /// </summary>
    public class BankDataInfo
    {
        public GIBankBuilding GameItem { get; private set; }

        /// <summary>
        /// A found player item stays cached; a null result is looked up again on each access.
        /// </summary>
        public PlayerItemBuildingBank PlayerItem
        {
            get
            {
                if (_playerItemBuildingBank != null)
                {
                    return _playerItemBuildingBank;
                }

                _playerItemBuildingBank = _inventory.GetItem(GameItem.Id) as PlayerItemBuildingBank;
                return _playerItemBuildingBank;
            }
        }

        public virtual string Name
        {
            get { return GameItem.Name; }
        }

        public string Id
        {
            get { return GameItem.Id; }
        }

        public string PlayerItemId
        {
            // Reads the stored field only, so it stays null until the constructor or PlayerItem
            // has found the player's bank item.
            get { return _playerItemBuildingBank?.PlayerItemId; }
        }

        public string RegionId
        {
            // The first related region, or null when the game item has no region list.
            get { return GameItem.RelatedRegionList != null ? GameItem.RelatedRegionList[0] : null; }
        }

        public List<string> RegionsIds
        {
            get { return GameItem.RelatedRegionList; }
        }

        public virtual int RequiredPlayerLevel
        {
            get { return GameItem.RequiredPlayerLevel; }
        }

        private readonly InventoryFacade _inventory;
        private readonly CrateFacade _crateFacade;
        private readonly DeliverySystemFacade _cds;

        private PlayerItemBuildingBank _playerItemBuildingBank;
        private readonly MatchMakingFacade _matchMakingFacade;

        /// <summary>
        /// Each instance resolves its own facades, and looks up the player's bank item once here.
        /// </summary>
        public BankDataInfo(GIBankBuilding bank)
        {
            GameItem = bank;
            if (_inventory == null)
            {
                _inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
                _crateFacade = ServiceFactory.Instance.Resolve<CrateFacade>();
                _cds = ServiceFactory.Instance.Resolve<DeliverySystemFacade>();
                _matchMakingFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
            }

            _playerItemBuildingBank = _inventory.GetItem(GameItem.Id) as PlayerItemBuildingBank;
        }

        /// <summary>
        /// For subclasses only; it leaves GameItem and the facades unset, and Name,
        /// RequiredPlayerLevel and Status are virtual.
        /// </summary>
        protected BankDataInfo()
        {
        }

        /// <summary>
        /// Gets defenders id inside the contestentInfo. 
        /// If the bank holds no crate returns empty List.
        /// </summary>  
        public List<string> GetDefendersPlayerItemId()
        {
            // The player's own crate lists its defenders in OwnerInfo, and a crate contested by
            // the player lists them in ContestantInfo; the ids are copied so callers get a fresh
            // list.
            var crateData = GetCrate();
            var defendersIds = new List<string>();

            if (crateData != null)
            {
                var contestantInfo = crateData.OwnerId == AccountSystem.Instance.Owner? crateData.OwnerInfo : crateData.ContestantInfo;

                for (var i = 0; i < contestantInfo.Defenders.Count; i++)
                {
                    defendersIds.Add(contestantInfo.Defenders[i]);
                }
            }

            return defendersIds;
        }

        public List<LocalTownRaidCharAttribs> GetDefendersAttribs()
        {
            var defendersAttribs = new List<LocalTownRaidCharAttribs>();
            // The defenders are chosen the same way as in GetDefendersPlayerItemId, and each id is
            // then loaded from the inventory as a character.
            var crateData = GetCrate();

            if (crateData != null)
            {
                var contestantInfo = crateData.OwnerId == AccountSystem.Instance.Owner 
                    ? crateData.OwnerInfo : crateData.ContestantInfo;

                for (var i = 0; i < contestantInfo.Defenders.Count; i++)
                {
                    var character = (PlayerItemCharacter)_inventory.GetItemByPlayerItemId(contestantInfo.Defenders[i]);
                    defendersAttribs.Add(new LocalTownRaidCharAttribs(character));
                }
            }

            return defendersAttribs;
        }

        public virtual BankSlotStatus Status
        {
            get
            {
                // Locked when the player has no item for this bank or the bank feature is not
                // available to them.
                if (PlayerItem == null || !ServiceFactory.Instance.Resolve<InventoryFacade>().IsPlayerFeatureAvailable(PlayerFeatureType.Bank))
                {
                    return BankSlotStatus.Locked;
                }

                PlayerItemCrate bankCrateInfo = GetCrate();
                if (bankCrateInfo == null)
                {
                    // With no crate the slot is free, and it is flagged when the bank last had a
                    // crate stolen.
                    return PlayerItem.HadCrateStolen? BankSlotStatus.AvailableHadCrateStolen : BankSlotStatus.Available;
                }

                bool isOwner = bankCrateInfo.OwnerId == AccountSystem.Instance.Owner;

                BankSlotStatus state = BankSlotStatus.Available;

                // An assigned crate gets its status from its readiness and, while it is not yet
                // ready, from its contest state.
                if (bankCrateInfo.State == ECrateState.Assigned)
                {
                    // A ready crate shows its owner a Busy slot whose time to open has run out
                    // (the screens offer to collect it); for others the slot counts as free.
                    if (bankCrateInfo.ReadyAtMillis <= ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime())
                    {
                        state = isOwner ? BankSlotStatus.Busy : BankSlotStatus.Available;
                    }
                    else
                    {
                        // Contest states not listed here leave the status Available.
                        switch (bankCrateInfo.ContestState)
                        {
                            case ECrateContestState.NotContested:
                            case ECrateContestState.Safe:
                                state = BankSlotStatus.Busy;
                                break;
                            case ECrateContestState.BeingContested:
                                state = BankSlotStatus.UnderAttack;
                                break;
                            case ECrateContestState.RevengeAvailable:
                                state = isOwner ? BankSlotStatus.Revenge : BankSlotStatus.Contested;
                                break;
                        }
                    }
                }
                else if (bankCrateInfo.State == ECrateState.Unassigned && !isOwner)
                {
                    state = BankSlotStatus.UnderAttack;
                }

                return state;
            }
        }

        /// <summary>
        /// Scans the inventory's assigned and unassigned crates and returns the first one tied to
        /// this bank. A match is either the player's own crate stored here, or another player's not
        /// yet ready crate whose contestant bank is this one. The result is null when the player
        /// has no item for this bank.
        /// </summary>
        public PlayerItemCrate GetCrate()
        {
            string owner = AccountSystem.Instance.Owner;
            long serverTime = ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime();

            if (PlayerItem != null)
            {
                var crates = _inventory.GetItemsByType(EPlayerItemType.Crate);
                for (var i = 0; i < crates.Count; i++)
                {
                    var crateInfo = crates[i] as PlayerItemCrate;
                    if (crateInfo != null && (crateInfo.State == ECrateState.Assigned || crateInfo.State == ECrateState.Unassigned))
                    {
                        bool isOwner = crateInfo.OwnerId == owner;

                        // The && conditions bind before ||, so the readiness and contestant checks
                        // apply only to crates owned by others.
                        if (isOwner && crateInfo.OwnerInfo.PlayerBankId == PlayerItem.PlayerItemId
                            || !isOwner && crateInfo.ReadyAtMillis > serverTime && crateInfo.ContestantInfo != null && crateInfo.ContestantInfo.PlayerBankId == PlayerItem.PlayerItemId)
                        {
                            return crateInfo;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The bank's crate slot: the crate that GetCrate finds (none when it is free), with the bank's status.
        /// </summary>
        public List<BankCrateSlot> CrateSlots()
        {
            // The crate is looked up once for the slot, while Status runs its own lookup.
            PlayerItemCrate crate = GetCrate();
            return new List<BankCrateSlot>
            {
                new BankCrateSlot
                {
                    BankName = Name,
                    BankItemId = Id,
                    BankPlayerItemId = PlayerItemId,
                    BankRegionId = RegionId,
                    Crate = crate != null ? new CrateDataInfo(crate) : null,
                    Status = Status
                }
            };
        }

        /// <summary>
        /// The bank keeps no defenders after its crate is gone.
        /// </summary>
        public void ResetDefenders()
        {
            // Clears the defender list on the player's bank item; it does nothing when the player
            // has no item for this bank.
            if (PlayerItem != null)
            {
                PlayerItem.Defenders.Clear();
            }
        }

        public void AssignCrate(List<LocalTownRaidCharAttribs> defenders)
        {
            // Needs a pending new crate with an id, a bank the player owns, and at least
            // MinCharactersPerTeam defenders; otherwise only a warning is logged.
            if (!string.IsNullOrEmpty(_crateFacade.NewCrate.PlayerItemId)
            && PlayerItem != null && defenders.Count >= _matchMakingFacade.BattleConfig.MinCharactersPerTeam)
            {
                var crateData = _cds.FirstCrate();

                // The delivery queue's front is dequeued only when it is the same crate being
                // assigned.
                if (crateData != null && _crateFacade.NewCrate.PlayerItemId == crateData.PlayerItemId)
                {
                    _cds.Dequeue();
                }

                // Makes this bank the selected one in the shared BankFacade and clears the stolen
                // flag, so Status no longer reports AvailableHadCrateStolen.
                ServiceFactory.Instance.Resolve<BankFacade>().SelectBank(GameItem.Id);
                PlayerItem.HadCrateStolen = false;
              
                // The crate-open notification is scheduled right after the request, using the new
                // crate's time to open in seconds and its name.
                _inventory.RequestAssignCrate(_crateFacade.NewCrate, PlayerItem, defenders);
                ServiceFactory.Instance.Resolve<MobileFacade>().ScheduleNotification(ELocalNotificationCategory.CrateOpen, 
                        _crateFacade.NewCrate.TimeToOpenInSeconds, _crateFacade.NewCrate.Name);

            }
            else
            {
                UnityEngine.Debug.LogWarning("Error to assign crate : No Player bank found");
            }
        }
    }

    /// <summary>
    /// Shared payload for the defender added and removed messages raised by BankFacade.
    /// </summary>
    public abstract class DefenderMessage
    {
        public LocalTownRaidCharAttribs Defender;
    }

    public class NewDefenderMessage : DefenderMessage
    {
    }

    public class DefenderRemovedMessage : DefenderMessage
    {
    }

    public class CharacterListSortOption
    {
        /// <summary>
        /// Set by the DefendersListOrder setter whenever the sort option is assigned.
        /// </summary>
        public BankFacade.ESortingOptions Option;
    }
    
    /// <summary>
    /// Carries whether a crate was assigned, with the bank and crate player items involved.
    /// </summary>
    public class AssignCrateMessage
    {
        public bool Assigned;
        public PlayerItemBuildingBank BankPlayerItem;
        public PlayerItemCrate CratePlayerItem;
    }
}
