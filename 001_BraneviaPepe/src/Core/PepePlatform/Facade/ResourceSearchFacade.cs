using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.ResourcesPopup;
using Branevia.UI.Base;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    /// <summary>
    /// Finds where the player can get items they lack, and opens the popup that lists the sources:
    /// one item opens the sources popup for it, several open the list of missing items.
    /// </summary>
    public class ResourceSearchFacade
    {
        private readonly Services.ResourceSearch.IResourceSearch _resourceSearch;
        private readonly InventoryFacade _inventoryFacade;
        private readonly StoreLinkFacade _storeLinkFacade;

        public ResourceSearchFacade(Services.ResourceSearch.IResourceSearch resourceSearch, InventoryFacade inventoryFacade, StoreLinkFacade storeLinkFacade)
        {
            _resourceSearch = resourceSearch;
            _inventoryFacade = inventoryFacade;
            _storeLinkFacade = storeLinkFacade;
            ItemList = new List<FindResourceItem>();
        }

        /// <summary>
        /// The game item whose sources are searched; set by the last single-item search.
        /// </summary>
        public string ItemId { get; private set; }

        /// <summary>
        /// The items of the last search, with the amount held and the amount needed.
        /// </summary>
        public List<FindResourceItem> ItemList { get; private set; }

        /// <summary>
        /// Raised when the server's reverse lookup for ItemId has answered.
        /// </summary>
        public event EventHandler OnFindResourceLookupTargetsFinished
        {
            add { _resourceSearch.OnFindResourceLookupTargetsFinished += value; }
            remove { _resourceSearch.OnFindResourceLookupTargetsFinished -= value; }
        }

        /// <summary>
        /// Searches the given item ids, each with the amount needed.
        /// </summary>
        public void FindResources(Dictionary<string, int> items)
        {
            ItemList = items.Select(i => new FindResourceItem
            {
                ItemId = i.Key,
                CurrentAmount = _inventoryFacade.GetItemQuantity(i.Key),
                NeededAmount = i.Value
            }).ToList();

            if (ItemList.Count == 1)
            {
                ItemId = ItemList[0].ItemId;
                _resourceSearch.FindResourceLookupTargets(ItemId);
                UIManager.Instance.ChangeState(UIStateConstants.FIND_RESOURCES_POPUP);
            }
            else if (ItemList.Count > 1)
            {
                UIManager.Instance.ChangeState(UIStateConstants.FIND_MULTIPLE_RESOURCES_POPUP);
            }
        }

        /// <summary>
        /// Searches the pieces of a character: those that unlock it, or, once unlocked, those of
        /// its next quality.
        /// </summary>
        public void FindResources(CharacterDataInfo character)
        {
            int needed = character.Unlocked ? character.PiecesToUpgradeQuality() : character.PiecesToUnlock();
            FindResources(new Dictionary<string, int> { { character.GICharPieces.Id, needed } });
        }

        /// <summary>
        /// Every known source of ItemId: those found in the game's own data, then those the
        /// server's reverse lookup returned.
        /// </summary>
        public IEnumerable<Services.ResourceSearch.ItemSource> GetSources()
        {
            if (string.IsNullOrEmpty(ItemId))
            {
                return new List<Services.ResourceSearch.ItemSource>();
            }

            var sources = new List<Services.ResourceSearch.ItemSource>(_resourceSearch.FindResource(ItemId));
            foreach (var source in _resourceSearch.GetLastResourceLookupTargetsResponse(ItemId))
            {
                if (!sources.Contains(source))
                {
                    sources.Add(source);
                }
            }

            return sources;
        }
    }
}
