/*
 * Answers where the player can obtain a given game item by searching local client state: the
 * player's stores, assigned crates, the crate store, gachas, enabled campaign stages and character
 * actions. FindResource resolves three facades on its first call, looks up the item and appends
 * each search's hits in a fixed order. Separately, FindResourceLookupTargets asks the server for
 * reverse-lookup targets and merges the answer into two dictionaries. It raises
 * OnFindResourceLookupTargetsFinished straight away when the cache already covers the id, or else
 * after the response arrives. GetLastResourceLookupTargetsResponse reads only that cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.PrioritizedModelReference;
using Frictionless;
using Pepe.Client.Services;
using Pepe.Client.Services.Service.ReverseLookup;
using Pepe.Client.Services.Transport.ReverseLookup;
using EBuildingSubtype = Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.EBuildingSubtype;

namespace Branevia.Pepe.Core.PepePlatform.Services.ResourceSearch
{
    /// <summary>
    /// IResourceSearch acts as a base class here: the constructor chains to base and the public
    /// members are overrides.
    /// </summary>
    public class ResourceSearchLocal : IResourceSearch
    {
        /// <summary>
        /// Name of the store that FindResourceInCrateStore looks up on every call; if no store has
        /// this name, that search returns nothing.
        /// </summary>
        private const string _crateStoreName = "store_crates";

        /// <summary>
        /// Gates the one-time facade resolution in FindResource. The private searches read
        /// _inventory, _gacha and _storeFacade, so they rely on FindResource having run first.
        /// </summary>
        private bool _firstTime = true;
        private InventoryFacade _inventory;
        private GachaFacade _gacha;
        private StoreFacade _storeFacade;

        /// <summary>
        /// One ItemSource per reverse-lookup target id. Reusing the same instance lets it serve as
        /// a stable key in _modelsRelatedToItemSource. Entries are only added here, so the cache
        /// grows across lookups.
        /// </summary>
        private Dictionary<string, ItemSource> _itemSources = new Dictionary<string, ItemSource>();
        /// <summary>
        /// Maps each cached source to the model ids it relates to.
        /// GetLastResourceLookupTargetsResponse scans this map in reverse, from an id back to its
        /// sources.
        /// </summary>
        private Dictionary<ItemSource, IList<string>> _modelsRelatedToItemSource = new Dictionary<ItemSource, IList<string>>();

        /// <summary>
        /// Measured in Initialize and reported to analytics in AfterInitialize.
        /// </summary>
        private TimeSpan _initializeTime;

        public ResourceSearchLocal(ClientServices pParent) : base(pParent)
        {

        }

        public override void Initialize()
        {
            // Initialize only sets Status, so the measured span covers just that assignment.
            DateTime initializeBegin = DateTime.Now;

            Status = EStatus.Ready;

            _initializeTime = DateTime.Now - initializeBegin;
        }

        public override void AfterInitialize()
        {
            AnalyticsInitComplete = true;
            AnalyticsInitSuccess = true;
            // DateTime.Now.Millisecond is the millisecond component of the current time (0–999),
            // not a full timestamp.
            AnalyticsManager.Instance.AddResourceSearchLocalInitialization(AnalyticsInitSuccess, (long)_initializeTime.TotalMilliseconds, DateTime.Now.Millisecond);
        }

        public override IList<ItemSource> FindResource(string gameItemId)
        {
            // Facades are resolved here rather than in the constructor or Initialize, on the first
            // search only.
            if (_firstTime)
            {
                _inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
                _gacha = ServiceFactory.Instance.Resolve<GachaFacade>();
                _storeFacade = ServiceFactory.Instance.Resolve<StoreFacade>();

                _firstTime = false;
            }

            // An unknown id yields null and therefore an empty result list.
            var gameItem = _parent.Get<BaseGameItemService>().GetGameItemById<GIBaseItem>(gameItemId);
            var results = new List<ItemSource>();

            if (gameItem != null)
            {
                // The call order fixes the order of sources in the returned list: store hits
                // first, action hits last.
                results.AddRange(FindResourceInStore(gameItem));
                results.AddRange(FindResourceInCrate(gameItem));
                results.AddRange(FindResourceInCrateStore(gameItem));
                results.AddRange(FindResourceInGacha(gameItem));
                results.AddRange(FindResourceInCampaignStages(gameItem));
                results.AddRange(FindResourceInActions(gameItem));
            }

            return results;
        }

        /// <summary>
        /// Checks every active product of each store the player holds. Each matching product adds
        /// one entry, so a store with two matching products yields two sources.
        /// </summary>
        private List<ItemSource> FindResourceInStore(GIBaseItem gameItem)
        {
            var result = new List<ItemSource>();

            var playerItems = _inventory.GetItemsByType(EPlayerItemType.Store);
            foreach (var currPlayerItem in playerItems)
            {
                var st = currPlayerItem as PlayerItemStore;

                // Store-typed inventory entries that are not PlayerItemStore instances are
                // skipped.
                if (st == null)
                {
                    continue;
                }

                var storeProducts = _storeFacade.GetActiveStoreProducts(st);
                foreach (var currStoreProduct in storeProducts)
                {
                    var baseProduct = currStoreProduct.BaseProduct;
                    var purchasedItem = baseProduct.GetPurchasedItemById(gameItem.Id);

                    if (purchasedItem != null)
                    {
                        result.Add(new ItemSource(currPlayerItem, baseProduct, st.Name));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gachas are searched only for materials and character pieces; any other item type returns
        /// an empty list.
        /// </summary>
        private IEnumerable<ItemSource> FindResourceInGacha(GIBaseItem gameItem)
        {
            var result = new List<ItemSource>();

            if (gameItem.Type != GameItemType.Material && gameItem.Type != GameItemType.CharacterPiece)
                return result;

            var gachaReferences = _gacha.GetGachaReferences();
            for (var i = 0; i < gachaReferences.Count; i++)
            {
                // Tags are lowercased so that "Tutorial" or "FTUE" in any case excludes the gacha.
                var tag = gachaReferences[i].Tag.ToLower();

                if (tag.Contains("tutorial") || tag.Contains("ftue"))
                    continue;

                var prioritizedModelReference = gachaReferences[i];
                // Only the model at CurrentPosition of the prioritized list is checked; the other
                // models in the list are ignored.
                var gachaReference = prioritizedModelReference.ModelReferences[prioritizedModelReference.CurrentPosition].Model as GIGacha;
                if (gachaReference == null)
                    continue;

                // Skips the gacha unless the item is among its guaranteed or possible drops.
                if (gachaReference.RewardReference.GuaranteedItems.All(drop => drop.ItemId != gameItem.Id) && gachaReference.RewardReference.PossibleItems.All(drop => drop.ItemId != gameItem.Id))
                    continue;

                // A null RegionId means the gacha is offered everywhere. Otherwise the player must
                // hold an inventory item with that region id.
                if (gachaReference.RegionId == null || _parent.Get<IPlayerInventory>().GetItemByItemId(gachaReference.RegionId) != null)
                {
                    result.Add(new ItemSource
                    {
                        Type = ESourceType.Gacha,
                        Source = gachaReference
                    });
                }
            }

            // false sorts before true, so gachas whose name contains "premium" (any case) come
            // first, then higher RequiredPlayerLevel first. For example, premium at level 5, basic
            // at level 10 and basic at level 3 come out in that order. The ordering is deferred
            // until the caller's AddRange enumerates it.
            return result.OrderBy(i => i.Source.Name.ToLower().Contains("premium") == false).ThenByDescending(i => ((GIBaseItem)i.Source).RequiredPlayerLevel);
        }

        /// <summary>
        /// Finds the player's assigned crates whose rewards include the item and groups them by
        /// crate model. RelatedItems holds the building game items of the banks where those crates
        /// sit.
        /// </summary>
        private List<ItemSource> FindResourceInCrate(GIBaseItem gameItem)
        {
            var crateResults = new Dictionary<GICrate, List<GIBaseItem>>();

            var playerInventory = _parent.Get<IPlayerInventory>();
            var crates = playerInventory.GetItemsByType(EPlayerItemType.Crate);
            for (var i = 0; i < crates.Count; i++)
            {
                var currPlayerItem = crates[i] as PlayerItemCrate;

                if (currPlayerItem == null)
                    continue;

                // Crates in any state other than Assigned are ignored.
                if (currPlayerItem.State != ECrateState.Assigned)
                    continue;

                var crate = currPlayerItem.GameItem;
                var hasSearchedItem = false;

                for (var itemIndex = 0; itemIndex < crate.RewardReference.GuaranteedItems.Length; itemIndex++)
                {
                    if (crate.RewardReference.GuaranteedItems[itemIndex].ItemId == gameItem.Id)
                    {
                        hasSearchedItem = true;
                        break;
                    }
                }

                // Possible drops are scanned only when the guaranteed drops did not contain the
                // item.
                if (hasSearchedItem == false)
                {
                    for (var itemIndex = 0; itemIndex < crate.RewardReference.PossibleItems.Length; itemIndex++)
                    {
                        if (crate.RewardReference.PossibleItems[itemIndex].ItemId == gameItem.Id)
                        {
                            hasSearchedItem = true;
                            break;
                        }
                    }
                }

                if (hasSearchedItem == false)
                    continue;

                // Uses the owner's bank when the crate's owner is the current account, and the
                // contestant's bank otherwise. A crate whose bank cannot be resolved is dropped.
                var buildingBank = playerInventory.GetItemByPlayerItemId(currPlayerItem.OwnerId == AccountSystem.Instance.Owner ? currPlayerItem.OwnerInfo.PlayerBankId : currPlayerItem.ContestantInfo.PlayerBankId) as PlayerItemBuildingBank;
                if (buildingBank == null)
                    continue;

                List<GIBaseItem> itemList;
                // Two assigned copies of the same crate model in different banks produce one
                // source that lists both buildings.
                if (crateResults.TryGetValue(crate, out itemList))
                {
                    itemList.Add(buildingBank.GameItem);
                }
                else
                {
                    crateResults.Add(crate, new List<GIBaseItem> { buildingBank.GameItem });
                }
            }

            var result = new List<ItemSource>();
            foreach (var current in crateResults)
            {
                result.Add(new ItemSource
                {
                    Type = ESourceType.Crate,
                    Source = current.Key,
                    RelatedItems = current.Value.Cast<object>().ToList()
                });
            }

            return result;
        }

        /// <summary>
        /// Lists each active crate-store product that contains a crate guaranteeing the item.
        /// Unlike FindResourceInCrate, possible drops are not checked. A product is added at most
        /// once, because the search stops at its first matching crate.
        /// </summary>
        private List<ItemSource> FindResourceInCrateStore(GIBaseItem gameItem)
        {
            var result = new List<ItemSource>();

            var crateStore = _storeFacade.GetStoreByName(_crateStoreName);
            if (crateStore == null)
                return result;

            var purchasedItems = new List<string>();
            var items = new List<GIModel>();

            // The store facade is resolved again here, even though _storeFacade already holds it.
            var playerStoreProducts = ServiceFactory.Instance.Resolve<StoreFacade>().GetActiveStoreProducts(crateStore);

            for (var i = 0; i < playerStoreProducts.Count; i++)
            {
                var product = playerStoreProducts[i].BaseProduct;

                for (var j = 0; j < product.PurchasedItems.Count; j++)
                {
                    purchasedItems.Add(product.PurchasedItems[j].ItemId);
                }

                // Turns the product's purchased item ids into models, so that crates among them
                // can be read.
                _parent.Get<BaseGameItemService>().GetGameItemsById(items, purchasedItems);

                var foundItem = false;
                for (var j = 0; j < items.Count && !foundItem; j++)
                {
                    var crate = items[j] as GICrate;
                    if (crate != null)
                    {
                        for (var k = 0; k < crate.RewardReference.GuaranteedItems.Length; k++)
                        {
                            if (crate.RewardReference.GuaranteedItems[k].ItemId == gameItem.Id)
                            {
                                result.Add(new ItemSource
                                {
                                    Type = ESourceType.CrateStore,
                                    Source = product
                                });
                                foundItem = true;
                                break;
                            }
                        }
                    }
                }

                // Both lists are reused for every product. Clearing them stops a later product
                // from matching through an earlier product's crates.
                purchasedItems.Clear();
                items.Clear();
            }

            return result;
        }

        /// <summary>
        /// Returns one source per idle, owned character that lives in an owned house and can work
        /// an eligible action that rewards the item. RelatedItems holds those actions.
        /// </summary>
        private List<ItemSource> FindResourceInActions(GIBaseItem gameItem)
        {
            var result = new List<ItemSource>();

            var allActions = new List<GIAction>();
            var gameHouses = new List<GIHouseBuilding>();
            var gameCharacters = new List<GICharacter>();

            var giService = _parent.Get<BaseGameItemService>();
            var playerInventory = _parent.Get<IPlayerInventory>();
            var activeActions = playerInventory.GetItemsByType(EPlayerItemType.Action).OfType<PlayerItemAction>().ToList();

            // Get all actions that have the item as reward.
            giService.GetGameItemsByType(allActions, GameItemType.Action);
            // An action is eligible when its looked-up model name does not contain "tutorial", the
            // player's level is at least its required level, and it guarantees or may drop the
            // item.
            var filteredActions = allActions.Where(i => giService.GetGameItemById<GIModel>(i.Id).Name.ToLower().Contains("tutorial") == false)
                                            .Where(i => i.RequiredPlayerLevel <= _inventory.PlayerExperience.Level)
                                            .Where(a => a.RewardReference.GuaranteedItems.Any(item => item.ItemId == gameItem.Id) || a.RewardReference.PossibleItems.Any(item => item.ItemId == gameItem.Id))
                                            .ToList();

            // Get all characters that are owned and not doing any action
            var characters = _parent.Get<IPlayerInventory>().GetItemsByType(EPlayerItemType.Character).OfType<PlayerItemCharacter>().Where(a => activeActions.Exists(j => j.PlayerCharacterId == a.PlayerItemId) == false);

            var playerBuildings = _parent.Get<IPlayerInventory>().GetItemsByType(EPlayerItemType.Building);

            // Get all valid game house buildings.
            giService.GetGameItemsByType(gameHouses, GameItemType.BuildingHouse);
            // A house counts only if its subtype is House and the player owns a building with the
            // same item id.
            var validHouses = gameHouses.Where(i => i.SubType == EBuildingSubtype.House && playerBuildings.Any(h => h.ItemId == i.Id));

            // Get all valid characters (Owned by player and having an action associated with a valid house).
            giService.GetGameItemsByType(gameCharacters, GameItemType.Character);
            // A character is kept when the player owns it and its id is in some valid house's
            // OwnerIds. Sorting by name fixes the order of the results.
            var validCharacters = gameCharacters.Where(i => characters.Any(c => c.ItemId == i.Id)).Where(i => validHouses.Any(c => c.OwnerIds.Contains(i.Id))).OrderBy(i => i.Name);

            // Finally, we search the items
            foreach (var currChar in validCharacters)
            {
                var validActions = new List<object>();

                for (var i = 0; i < filteredActions.Count; i++)
                {
                    if (filteredActions[i].WorkerIdList.Exists(charId => charId == currChar.Id))
                    {
                        validActions.Add(filteredActions[i]);
                    }
                }

                // Characters for whom no eligible action lists them as a worker add nothing.
                if (validActions.Count > 0)
                {
                    result.Add(new ItemSource
                    {
                        Type = ESourceType.CharacterTask,
                        Source = giService.GetGameItemById<GIBaseItem>(currChar.Id, GameItemType.Character),
                        RelatedItems = validActions
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Static, so it resolves its facades itself and does not depend on the lazily set fields.
        /// It returns at most one stage.
        /// </summary>
        private static List<ItemSource> FindResourceInCampaignStages(GIBaseItem gameItem)
        {
            var result = new List<ItemSource>();
            var battleModeFacade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
            var giFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();

            foreach (var current in battleModeFacade.Stages)
            {
                if (current.Value.Status.Enabled == false)
                    continue;

                // A stage with MaximumStarCount 0 is checked against its initial reward, and any
                // other stage against its subsequent reward. For example, a never-starred stage
                // uses InitialRewardReference, while a stage with 2 stars uses
                // SubsequentRewardReference.
                var reward = giFacade.GetGameItemById(current.Value.MaximumStarCount == 0 ? current.Value.GameItem.InitialRewardReference : current.Value.GameItem.SubsequentRewardReference, GameItemType.Reward) as GIReward;

                if (reward != null)
                {
                    if (reward.GuaranteedItems.Any(i => i.ItemId == gameItem.Id) ||
                        reward.PossibleItems.Any(i => i.ItemId == gameItem.Id))
                    {
                        result.Add(new ItemSource
                        {
                            Type = ESourceType.CampaignStage,
                            Source = current.Value.GameItem,
                            RelatedItems = new List<object> { current.Value }
                        });

                        // The loop stops at the first enabled stage whose reward holds the item,
                        // in the order that Stages enumerates.
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// If any cached source already relates to the id, the finished event fires at once and no
        /// request is sent. Otherwise a reverse-lookup request for just this id is made, with the
        /// response handled by OnFindResourceLookupTargetsResponse.
        /// </summary>
        public override void FindResourceLookupTargets(string gameItemId)
        {
            var lastSearchedResult = GetLastResourceLookupTargetsResponse(gameItemId);

            if (lastSearchedResult.Count > 0)
            {
                FinishFindResourceLookupTargets();
            }
            else
            {
                var findRegDrops = new GetReverseLookupTargets(
                    new TGetReverseLookupTargetsRequest
                    {
                        RequestedModels = new List<string> { gameItemId }
                    },
                    OnFindResourceLookupTargetsResponse);
                PepePlatformFacade.Instance().MakeRequest(findRegDrops, false);
            }
        }

        /// <summary>
        /// Merges each result into the caches, keyed by target id, and then raises the finished
        /// event.
        /// </summary>
        private void OnFindResourceLookupTargetsResponse(TReverseLookupSearchResponse response)
        {
            ItemSource source = null;
            IList<string> list = null;

            for (var i = 0; i < response.Results.Count; i++)
            {
                var result = response.Results[i];
                // An existing source is reused so that it stays the same key in
                // _modelsRelatedToItemSource.
                if (_itemSources.TryGetValue(result.ReverseLookupTarget.Id, out source) == false)
                {
                    source = new ItemSource(result.ReverseLookupTarget);
                    _itemSources.Add(result.ReverseLookupTarget.Id, source);
                }

                if (_modelsRelatedToItemSource.TryGetValue(source, out list))
                {
                    for (var j = 0; j < result.RelatedModels.Count; j++)
                    {
                        var id = result.RelatedModels[j];
                        // New related ids are appended only when absent, so repeated lookups do
                        // not duplicate ids.
                        if (list.Contains(id))
                            continue;

                        list.Add(id);
                    }
                }
                else
                {
                    // The response's own list is stored, and later merges append to that same
                    // list.
                    _modelsRelatedToItemSource.Add(source, result.RelatedModels);
                }
            }

            // Fires even when the response has no results, so listeners may then get an empty list
            // from GetLastResourceLookupTargetsResponse.
            FinishFindResourceLookupTargets();
        }

        private void FinishFindResourceLookupTargets()
        {
            // With no subscribers the event is skipped.
            if (OnFindResourceLookupTargetsFinished != null)
                OnFindResourceLookupTargetsFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// A linear scan of the cache. It is empty until a lookup has been merged, and its order
        /// follows the dictionary's enumeration.
        /// </summary>
        public override IList<ItemSource> GetLastResourceLookupTargetsResponse(string gameItemId)
        {
            var result = new List<ItemSource>();

            foreach (var current in _modelsRelatedToItemSource)
            {
                if (current.Value.Contains(gameItemId))
                {
                    result.Add(current.Key);
                }
            }

            return result;
        }
    }
}
