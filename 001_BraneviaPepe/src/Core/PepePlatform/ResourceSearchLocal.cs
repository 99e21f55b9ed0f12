/*
 * Answers where the player can obtain a given game item by collecting ItemSource entries from four
 * places: crates the player holds in banks (including available revenge crates), products in the
 * crate store, gacha configurations and character missions. FindResource resolves the three
 * facades from ServiceFactory on every call and then runs the four private finders, which read
 * those fields, so the finders must only run after that resolution. Item definitions come from
 * BaseGameItemService and player ownership from IPlayerInventory, both obtained through _parent.
 * The result lists crate sources first, then crate-store, gacha and mission sources, each group in
 * its finder's own order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Services.Gacha;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using EBuildingSubtype = Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.EBuildingSubtype;

namespace Branevia.Pepe.Core.PepePlatform
{
    public class ResourceSearchLocal : IResourceSearch
    {
        #region Fields

        /// <summary>
        /// The three facade fields are only assigned inside FindResource, not in the constructor or
        /// Initialize, so they stay null until the first search.
        /// </summary>
        private InventoryFacade _inventory;
        
        private GachaFacade _gacha;

        private StoreFacade _storeFacade;

        #endregion

        #region Constructors

        public ResourceSearchLocal(ClientServices pParent) : base(pParent)
        {
        }

        #endregion

        #region Methods

        public override void Initialize()
        {
            Initialized = true;
        }

        public override IList<ItemSource> FindResource(string gameItemId)
        {
            _inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            _gacha     = ServiceFactory.Instance.Resolve<GachaFacade>();
            _storeFacade    = ServiceFactory.Instance.Resolve<StoreFacade>();
            
            // Unknown type is passed so any kind of item can be looked up; when no definition
            // exists the method returns an empty list without running any finder.
            var gameItem = _parent.Get<BaseGameItemService>().GetGameItemById<GIBaseItem>(gameItemId, GameItemType.Unknown);

            var sourceList = new List<ItemSource>();


            if (gameItem != null)
            {
                // The order of these calls fixes the order of the returned sources;
                // FindResourceInCrateStore throws when the crate store is missing, which aborts
                // the whole search.
                sourceList.AddRange(FindResourceInCrate(gameItem));
                sourceList.AddRange(FindResourceInCrateStore(gameItem));
                sourceList.AddRange(FindResourceInGacha(gameItem));
                sourceList.AddRange(FindResourceInActions(gameItem));
            }
                

            return sourceList;
        }

        private IEnumerable<ItemSource> FindResourceInGacha(GIBaseItem gameItem)
        {
            var sourceList = new List<ItemSource>();
            var config = _gacha.GetGachaConfigurationGroup();
            // Gacha sources are only searched for materials and character pieces; any other item
            // type yields an empty result.
            if ((gameItem.Type == GameItemType.Material || gameItem.Type == GameItemType.CharacterPiece) &&
                config.GachaReferences.Any())
            {
                foreach (var gachaByPosition in config.GachaReferences)
                {
                    // Configuration keys containing "tutorial" or "ftue" in any letter case are
                    // skipped.
                    if (gachaByPosition.Key.ToLower().Contains("tutorial") || gachaByPosition.Key.ToLower().Contains("ftue"))
                        continue;
                    foreach (var configItem in gachaByPosition.Value)
                    {
                        // Only the gacha at the configuration's CurrentPosition is checked, so
                        // CurrentPosition must be a valid index into GachaReferenceIds or
                        // ElementAt throws.
                        var gacha =
                            _parent.Get<BaseGameItemService>()
                                .GetGameItemById<GIGacha>(
                                    configItem.GachaReferenceIds.ElementAt(configItem.CurrentPosition), GameItemType.Gacha);

                        if(gacha == null)
                            continue;
                        
                        // A gacha counts when the item is either guaranteed or merely possible;
                        // the same gacha can be added more than once if several configuration
                        // items point to it.
                        if (gacha.RewardReference.GuaranteedItems.Any(i => i.GameItem.Id == gameItem.Id) ||
                            gacha.RewardReference.PossibleItems.Any(i => i.GameItem.Id == gameItem.Id))
                        {
                            // A gacha with a RegionId is only offered when the player owns an
                            // inventory item with that id; gachas without a region always qualify.
                            if(gacha.RegionId == null || _parent.Get<IPlayerInventory>().GetItemByItemId(gacha.RegionId) != null)
                                sourceList.Add(new ItemSource() { Type = ESourceType.Gacha, Source = gacha });
                        }
                    }
                }
            }
            // Premium names sort first because false orders before true, then higher
            // RequiredPlayerLevel first; e.g. "Premium Box" level 5, "Basic" level 10, "Starter"
            // level 3 come out in that order.
            return sourceList.OrderBy(i => !i.Source.Name.ToLower().Contains("premium")).ThenByDescending(i => ((GIBaseItem)i.Source).RequiredPlayerLevel);
        }
        
        private IEnumerable<ItemSource> FindResourceInCrate(GIBaseItem gameItem)
        {
            var sourceList = new List<ItemSource>();

            var crates = new List<GICrate>();
            _parent.Get<BaseGameItemService>().GetGameItemsByType(crates, GameItemType.Crate);

            // A crate definition qualifies if its name has neither "tutorial" nor "cheat" and its
            // rewards guarantee or may contain the item; both player crates and revenge entries
            // are checked against this list.
            var validCrates = crates
                .Where(i => !i.Name.ToLower().Contains("tutorial") && !i.Name.ToLower().Contains("cheat")).Where(
                    i =>
                        i.RewardReference.GuaranteedItems.Any(item => item.GameItem.Id == gameItem.Id) ||
                        i.RewardReference.PossibleItems.Any(item => item.GameItem.Id == gameItem.Id)).ToList();

            // Player crates are ordered by ReadyAtMillis ascending, so the crate that becomes
            // ready soonest is listed first.
            var playerCrates = _parent.Get<IPlayerInventory>().GetItemsByType(EPlayerItemType.Crate).OfType<PlayerItemCrate>()
                .Where(i => validCrates.Exists(a => a.Id == i.ItemId))
                .OrderBy(i=>i.ReadyAtMillis)
                .ToList();

            var playerBanks = _parent.Get<IPlayerInventory>().GetItemsByType(EPlayerItemType.Building).OfType<PlayerItemBuildingBank>().ToList();
                
            foreach (var crate in playerCrates)
            {
                // A held crate is only reported when at least one bank lists its player item id in
                // PlayerCrateSlots; those banks' definitions become RelatedItems.
                var currBanks = playerBanks.Where(i => i.PlayerCrateSlots.Contains(crate.PlayerItemId)).ToList();
                if(currBanks.Any())
                    sourceList.Add(new ItemSource()
                    {
                        Type = ESourceType.Crate, 
                        Source = _parent.Get<BaseGameItemService>().GetGameItemById<GIBaseItem>(crate.ItemId, GameItemType.Crate),
                        RelatedItems = currBanks.Select(a=> _parent.Get<BaseGameItemService>().GetGameItemById<GIBaseItem>(a.ItemId, GameItemType.BuildingBank)).ToList()
                    });
            }

            // Only revenge entries in the Available state count, and only when the revenge crate
            // is one of the valid crates whose rewards include the requested item.
            var playerRevenge = _parent.Get<IPlayerInventory>().GetItemsByType(EPlayerItemType.Revenge).OfType<PlayerItemRevenge>().Where(i=> i.State == EPlayerRevengeState.Available && validCrates.Exists(a => a.Id == i.CrateId)).ToList();

            foreach (var revenge in playerRevenge)
            {
                // Revenge entries point at their bank directly through PlayerBankId, so at most
                // the one matching bank is related.
                var currBanks = playerBanks.Where(i => i.PlayerItemId == revenge.PlayerBankId).ToList();
                if (currBanks.Any())
                    sourceList.Add(new ItemSource()
                    {
                        Type = ESourceType.Crate,
                        Source =
                            _parent.Get<BaseGameItemService>()
                                .GetGameItemById<GICrate>(revenge.CrateId, GameItemType.Crate),
                        RelatedItems = currBanks.Select(
                            a =>
                                _parent.Get<BaseGameItemService>()
                                    .GetGameItemById<GIBaseItem>(a.ItemId, GameItemType.BuildingBank))
                            .ToList()
                    });
            }


            return sourceList;
        }

        private IEnumerable<ItemSource> FindResourceInCrateStore(GIBaseItem gameItem)
        {
            var sourceList = new List<ItemSource>();

            var crateStore = _storeFacade.GetStoreByName("store_crates");

            // A missing crate store is treated as an error rather than an empty result.
            if (crateStore == null)
                throw new Exception("Couldn't load crate store");

            var giIdList = new List<string>();
            var crateList = new List<GICrate>();

            foreach (var referenceGroup in crateStore.ProductReferenceGroups)
            {
                foreach (var p in _storeFacade.GetProductGroup(crateStore, referenceGroup.Tag))
                {
                    // Each product's purchased item ids are resolved as crate definitions; ids
                    // that are not crates are not expected to appear in crateList.
                    giIdList.AddRange(p.PurchasedItems.Select(i=>i.ItemId));
                    
                    _parent.Get<BaseGameItemService>().GetGameItemsById(crateList, giIdList, GameItemType.Crate);

                    foreach (var crate in crateList)
                    {
                        // Unlike the other finders, only guaranteed rewards count here; a crate
                        // that can merely drop the item does not make its product a source.
                        if (crate.RewardReference.GuaranteedItems.Any(reward=> reward.GameItem.Id == gameItem.Id))
                        {
                            sourceList.Add(new ItemSource() { Type = ESourceType.CrateStore, Source = p });
                            // The break only leaves the crate loop, so each product is added at
                            // most once per pass even if several of its crates guarantee the item.
                            break;  
                        }
                    }

                    // Both lists are cleared so the next product starts from empty lists and does
                    // not inherit this product's ids or crates.
                    giIdList.Clear();
                    crateList.Clear();

                }
            }

            return sourceList;
        }
        
        private IEnumerable<ItemSource> FindResourceInActions(GIBaseItem gameItem)
        {
            var sourceList = new List<ItemSource>();

            var actions = new List<GIAction>();
            var houses = new List<GIHouseBuilding>();
            var characters = new List<GICharacter>();

            var giService = _parent.Get<BaseGameItemService>();
                       
            var inventory = _parent.Get<IPlayerInventory>();
          
            var activeActions = inventory.GetItemsByType(EPlayerItemType.Action).OfType<PlayerItemAction>().ToList();
            

            giService.GetGameItemsByType(actions, GameItemType.Action);

            // An action qualifies if its definition name lacks "tutorial", the player's level is
            // at least its RequiredPlayerLevel, and its rewards guarantee or may contain the item.
            var validActions = actions
                .Where(i => !giService.GetGameItemById<GIModel>(i.Id, GameItemType.Unknown).Name.ToLower().Contains("tutorial"))
                .Where(i => i.RequiredPlayerLevel <= _inventory.PlayerExperience.Level)
                .Where(
                    a => a.RewardReference.GuaranteedItems.Any(item => item.GameItem.Id == gameItem.Id) ||
                         a.RewardReference.PossibleItems.Any(item => item.GameItem.Id == gameItem.Id)).ToList();
          
            // Characters already assigned to an active action are excluded, leaving only idle
            // owned characters.
            var characterItems = _parent.Get<IPlayerInventory>().GetItemsByType(EPlayerItemType.Character).OfType<PlayerItemCharacter>()
                .Where(a => !activeActions.Exists(j=> j.PlayerCharacterId == a.PlayerItemId)).ToList();

            var houseItems = _parent.Get<IPlayerInventory>().GetItemsByType(EPlayerItemType.Building)
                .OfType<PlayerItemBuilding>().Where(i => i.SubType == EBuildingSubtype.House).ToList();

            giService.GetGameItemsByType(houses, GameItemType.BuildingHouse);

            // Only house definitions the player owns are kept; they decide which characters have a
            // home.
            var validHouses = houses.Where(i => houseItems.Any(h=> h.ItemId == i.Id)).ToList();

            giService.GetGameItemsByType(characters, GameItemType.Character);

            // A character definition qualifies if the player owns an idle copy of it and some
            // owned house lists it in OwnerIds; results are sorted by name.
            var validCharacters = characters.Where(i => characterItems.Exists(c=> c.ItemId == i.Id)).Where(i=> validHouses.Exists(c=> c.OwnerIds.Contains(i.Id)) ).OrderBy(i=> i.Name).ToList();
         
            foreach (var currChar in validCharacters)
            {
                // The character's missions are the valid actions whose WorkerIdList contains its
                // definition id; characters with none are left out.
                var on = validActions.Where(i => i.WorkerIdList.Exists(j => j == currChar.Id)).ToList();

                if (on.Any())
                {
                    sourceList.Add(new ItemSource()
                    {
                        Type = ESourceType.CharacterMission, 
                        Source = giService.GetGameItemById<GIBaseItem>(currChar.Id, GameItemType.Character),
                        RelatedItems = on.Select(a => giService.GetGameItemById<GIBaseItem>(a.Id, GameItemType.Action)).ToList()
                    });
                }
                   
            }

            return sourceList;
        }
        #endregion
    }
}
