/*
 * Keeps the player's character collection grouped by region and sorted for display, and queues
 * manual-claim prompts for characters that owned pieces can unlock. The constructor resolves its
 * services and loads the persisted dismissed list, pruning characters that are already unlocked.
 * It then sends every character piece in the inventory through the claim path, builds the region
 * map and applies the current filter. Later inventory messages feed new pieces into the same claim
 * path, and a hash set keeps any piece from being queued twice. The dismissed list is saved as a
 * pipe-joined string whenever the application loses focus.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.Queue;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;
using Branevia.Pepe.Core.Storage.PersistenceServices;
using Branevia.Util;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public class CollectionFacade : System.IDisposable
    {
        /// <summary>
        /// Sort keys for ApplyFilters; every option first ranks unlocked characters, then ones that
        /// can be unlocked, then the rest.
        /// </summary>
        public enum ESortingOptions
        {
            Power,
            Rank,
            LevelUp,
            TuneUp,
            Rarity
        }

        private readonly CharacterFacade _charFacade;
        private readonly Branevia.Pepe.Core.PepePlatform.Services.Queue.QueueService _queueService;

        /// <summary>
        /// Region id to that region's characters; the empty-string key holds the whole collectable
        /// list, so the default region id means all regions.
        /// </summary>
        public readonly Dictionary<string, List<CharacterDataInfo>>
            CharacterCollectionsMap = new Dictionary<string, List<CharacterDataInfo>>();

        public List<CharacterDataInfo> SortedCharactersCollection { get; private set; }

        /// <summary>
        /// Game item ids whose manual claim the player dismissed; written to player prefs on focus
        /// loss and read back in the constructor.
        /// </summary>
        private readonly List<string> _dismissedUnlockedCharacters = new List<string>(8);
        /// <summary>
        /// Piece ids already enqueued by this instance; nothing clears it, so each piece produces
        /// at most one claim command.
        /// </summary>
        private readonly HashSet<string> _alreadyQueuedCharactersHashSet = new HashSet<string>();
        private ESortingOptions _currSorting = ESortingOptions.Power;
        /// <summary>
        /// Empty selects the empty-string map entry, i.e. the whole collection.
        /// </summary>
        private string _regionFilter = string.Empty;
        private string _selectedCollectionCharacter;
        bool _manualClaim;

        public bool ManualClaimEnabled
        {
            get { return _manualClaim; }
            set { _manualClaim = value; }
        }

        public IEnumerable<string> SortingOptions => System.Enum.GetNames(typeof(ESortingOptions));

        public ESortingOptions Sorting
        {
            get => _currSorting;
            set
            {
                // Setting the current value again is a no-op: no re-sort and no
                // CollectionReordered message.
                if (value != _currSorting)
                {
                    _currSorting = value;
                    ApplyFilters();
                    MessageRouter.RaiseMessage(new CollectionReordered());
                }
            }
        }

        public string Region => _regionFilter;

        public CollectionFacade()
        {
            ManualClaimEnabled = true;
            MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessageReceived);
            var factory = ServiceFactory.Instance;
            _queueService = factory.Resolve<QueueService>();
            _charFacade = factory.Resolve<CharacterFacade>();

            var dismissedCharactersString =
                PlayerPrefsPersistenceService.GetString(EPersistentDataKey.DismissedManualClaimCharacters,
                    string.Empty);
            // The guard stops an empty saved string from adding one empty id, since splitting ""
            // yields a single empty element.
            if (!string.IsNullOrEmpty(dismissedCharactersString))
            {
                _dismissedUnlockedCharacters.AddRange(dismissedCharactersString.Split(new[] {'|'}));
            }

            // Walks backwards so RemoveAt does not shift entries that have not been checked yet;
            // unlocked characters are dropped from the dismissed list.
            for (int i = _dismissedUnlockedCharacters.Count - 1; i >= 0; i--)
            {
                var characterGI = _charFacade.GetCharacterByGameItemId(_dismissedUnlockedCharacters[i]);
                if (characterGI != null && characterGI.Unlocked)
                {
                    _dismissedUnlockedCharacters.RemoveAt(i);
                }
            }

            // Runs after the dismissed list is loaded because NotifyCharacterUnlocked checks it
            // before queuing.
            var inventoryFacade = factory.Resolve<InventoryFacade>();
            var pieces = inventoryFacade.GetItemsByType(EPlayerItemType.CharacterPiece);
            for (int i = 0; i < pieces.Count; i++)
            {
                NotifyCharacterUnlocked(pieces[i].ItemId);
            }

            // Runs once here; a second call would throw on the duplicate empty-string key.
            FillCollections();
            ApplyFilters();

            EventProxy.OnApplicationLostFocus.AddListener(OnApplicationLostFocus);
        }

        /// <summary>
        /// Drops uncollectable characters from the list GetCharactersList returns, adds each
        /// remaining one to its region's list and stores the filtered list as the all-regions
        /// entry.
        /// </summary>
        private void FillCollections()
        {
            if (_charFacade == null) return;

            List<CharacterDataInfo> characterList = _charFacade.GetCharactersList();

            // Rellenem el mapa per cada regió
            for (var i = 0; i < characterList.Count; i++)
            {
                if (characterList[i].IsUncollectableForPlayer)
                {
                    // The i-- makes the loop revisit the same index: removing index 3 moves the
                    // old index 4 down to 3, and the loop's i++ brings i back to 3.
                    characterList.RemoveAt(i--);
                    continue;
                }

                if (CharacterCollectionsMap.TryGetValue(characterList[i].RegionData.Id, out var value))
                {
                    value.Add(characterList[i]);
                }
                else
                {
                    value = new List<CharacterDataInfo>();
                    value.Add(characterList[i]);
                    CharacterCollectionsMap.Add(characterList[i].RegionData.Id, value);
                }
            }

            // Added after the loop, so the all-regions list also excludes uncollectable
            // characters.
            CharacterCollectionsMap.Add(string.Empty, characterList);
        }
        
        /// <summary>
        /// Returns the stored list itself, not a copy, or null for a region id the map lacks.
        /// </summary>
        public List<CharacterDataInfo> GetCollectionList(string regionId = "")
        {
            if (CharacterCollectionsMap.ContainsKey(regionId))
                return CharacterCollectionsMap[regionId];

            return null;
        }

        public void ApplyFilters()
        {
            if (_charFacade == null) return;

            // Each sort case below builds a new list with ToList, so the lists in the map keep
            // their fill order.
            SortedCharactersCollection = GetCollectionList(_regionFilter);
            
            // Sorting
            switch (_currSorting)
            {
                // The key is 2 for unlocked, 1 for can-unlock and 0 otherwise. Power comes from
                // the player's own attributes when owned, else from GetAttributes(1, 1, 1). Rarity
                // breaks the remaining ties.
                case ESortingOptions.Power:
                    SortedCharactersCollection = SortedCharactersCollection
                        .OrderByDescending(
                            item => (item.Unlocked ? 2 : item.CanUnlock ? 1 : 0))
                        .ThenByDescending(
                            item => (item.PlayerItem != null ? item.GetPlayerAttributes().Power : item.GetAttributes(1, 1, 1).Power))
                        .ThenByDescending(
                            item => item.GameItem.Rarity)
                        .ToList();
                    break;
                // Unowned characters score -1, so within one unlock tier they sort after owned
                // ones, even those with quality 0; LevelUp and TuneUp below use the same rule with
                // Level and EvolutionLevel.
                case ESortingOptions.Rank:
                    SortedCharactersCollection = SortedCharactersCollection
                        .OrderByDescending(
                            item => (item.Unlocked ? 2 : item.CanUnlock ? 1 : 0))
                        .ThenByDescending(
                            item => (item.PlayerItem != null ? item.PlayerItem.Quality : -1))
                        .ThenByDescending(
                            item => item.GameItem.Rarity)
                        .ToList();
                    break;
                case ESortingOptions.LevelUp:
                    SortedCharactersCollection = SortedCharactersCollection
                        .OrderByDescending(
                            item => (item.Unlocked ? 2 : item.CanUnlock ? 1 : 0))
                        .ThenByDescending(
                            item => (item.PlayerItem != null ? item.PlayerItem.Level : -1))
                        .ThenByDescending(
                            item => item.GameItem.Rarity)
                        .ToList();
                    break;
                case ESortingOptions.TuneUp:
                    SortedCharactersCollection = SortedCharactersCollection
                        .OrderByDescending(
                            item => (item.Unlocked ? 2 : item.CanUnlock ? 1 : 0))
                        .ThenByDescending(
                            item => (item.PlayerItem != null ? item.PlayerItem.EvolutionLevel : -1))
                        .ThenByDescending(
                            item => item.GameItem.Rarity)
                        .ToList();
                    break;
                // Only unlock tier and rarity are compared; OrderBy is stable, so ties keep the
                // map's order.
                case ESortingOptions.Rarity:
                    SortedCharactersCollection = SortedCharactersCollection
                        .OrderByDescending(
                            item => (item.Unlocked ? 2 : item.CanUnlock ? 1 : 0))
                        .ThenByDescending(
                            item => (int)item.GameItem.Rarity)
                        .ToList();
                    break;
                default:
                    break;
            }
           
        }

        /// <summary>
        /// Unsubscribes from focus loss, so the dismissed list is no longer saved from this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            EventProxy.OnApplicationLostFocus.RemoveListener(OnApplicationLostFocus);
        }
        
        /// <summary>
        /// Only CharacterPiece items are considered; other item types in the message are ignored.
        /// </summary>
        private void OnInventoryItemsMessageReceived(InventoryItemsMessage obj)
        {
            for (int i = 0; i < obj.Items.Count; i++)
            {
                if (obj.Items[i].Type == EPlayerItemType.CharacterPiece)
                {
                    NotifyCharacterUnlocked(obj.Items[i].ItemId);
                }
            }
        }

        /// <summary>
        /// Takes a piece id and enqueues a claim command only if the piece's character can be
        /// unlocked and its game item id was not dismissed. A piece that fails the check is not
        /// recorded in the hash set, so a later message can still queue it once it becomes
        /// unlockable.
        /// </summary>
        public void NotifyCharacterUnlocked(string characterPieceId)
        {
            if (_alreadyQueuedCharactersHashSet.Contains(characterPieceId))
            {
                return;
            }

            var characterInfo = _charFacade.GetCharacterByCharPieceId(characterPieceId);

            if (!_dismissedUnlockedCharacters.Contains(characterInfo.GameItem.Id) &&
                characterInfo.CanUnlock)
            {
                _alreadyQueuedCharactersHashSet.Add(characterPieceId);
                _queueService.Enqueue(new CharacterManualClaimQueueCommand(characterPieceId), true);
            }
        }


        /// <summary>
        /// Stores a game item id, the same kind of id NotifyCharacterUnlocked checks; it stays only
        /// in memory until the next focus loss writes it out.
        /// </summary>
        public void DismissManualClaimForCharacter(string itemId)
        {
            _dismissedUnlockedCharacters.Add(itemId);
        }

        /// <summary>
        /// Joins the ids with '|' and no trailing separator, e.g. ["a", "b"] becomes "a|b", which
        /// the constructor splits back apart.
        /// </summary>
        private void OnApplicationLostFocus()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < _dismissedUnlockedCharacters.Count; i++)
            {
                sb.Append(_dismissedUnlockedCharacters[i]);
                if (i != _dismissedUnlockedCharacters.Count - 1)
                {
                    sb.Append("|");
                }
            }

            PlayerPrefsPersistenceService.SetString(
                EPersistentDataKey.DismissedManualClaimCharacters, sb.ToString());
        }

        public void SelectRegion(string regionId)
        {
            // Set before ApplyFilters so the sorted list reflects the new region; the message is
            // raised even if the region did not change.
            _regionFilter = regionId;
            ApplyFilters();
            MessageRouter.RaiseMessage(new RegionSelectedMessage
                                           {Origin = RegionSelectedMessage.EOrigin.Collection, RegionId = regionId});
        }

        /// <summary>
        /// Accepts only ids the character facade resolves; otherwise it returns false and keeps the
        /// previous selection.
        /// </summary>
        public bool SelectCharacter(string characterGameItemId)
        {
            if (_charFacade.GetCharacterByGameItemId(characterGameItemId) != null)
            {
                _selectedCollectionCharacter = characterGameItemId;
                MessageRouter.RaiseMessage(new CollectionSelectedCharacterChanged());
                return true;
            }

            return false;
        }

        public CharacterDataInfo GetSelectedCharacterInfo()
        {
            // Looks the character up again on every call rather than caching it; null when nothing
            // is selected.
            return string.IsNullOrEmpty(_selectedCollectionCharacter)
                       ? null
                       : _charFacade.GetCharacterByGameItemId(_selectedCollectionCharacter);
        }

        public List<CharacterDataInfo> GetCollectableCharactersByGameItemId(List<string> ids)
        {
            var list = _charFacade.GetCharactersByGameItemId(ids);
            // Applies the same uncollectable rule as FillCollections to the list the facade
            // returns.
            list.RemoveAll(c => c.IsUncollectableForPlayer);
            return list;
        }
    }
}
