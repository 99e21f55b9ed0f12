/*
 * Wraps one building game item with its acquire recipe and its upgrade recipes, and answers
 * purchase, upgrade, reward and owner questions against the player's current inventory. The
 * constructor sorts the upgrade recipes by starting level and builds a progression list with the
 * acquire recipe first. It also finds the player's owned copy, resolves the region and splits the
 * acquire recipe into a gold cost and a list of materials. Upgrade queries pick the upgrade recipe
 * whose starting level equals the owned building's level, and no match means maximum level. Owner
 * queries apply only to house buildings and go through the character facade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Object = UnityEngine.Object;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public class BuildingDataInfo
    {
        private readonly InventoryFacade _inventoryFacade;
        private readonly GameItemFacade _gameItemFacade;
        private readonly CharacterFacade _characterFacade;

        private readonly GIRecipeAcquireBuilding _unlockRecipe;
        private readonly List<GIRecipeUpgradeBuilding> _upgradeRecipes;
        /// <summary>
        /// Index 0 is the acquire recipe and index n is the upgrade recipe with the n-th lowest
        /// starting level; RewardAmount indexes this list by level.
        /// </summary>
        private readonly List<GIRecipe> _buildingProgression;

        public BuildingDataInfo(InventoryFacade inventoryFacade, GameItemFacade gameItemFacade, CharacterFacade characterFacade, GIRecipeAcquireBuilding unlockRecipe, List<GIRecipeUpgradeBuilding> upgradeRecipes, GIBuilding gameItem)
        {
            _inventoryFacade = inventoryFacade;
            _gameItemFacade = gameItemFacade;
            _characterFacade = characterFacade;

            _unlockRecipe = unlockRecipe;
            // A null list becomes empty; a non-null list is the caller's own list, stored and
            // sorted in place.
            _upgradeRecipes = upgradeRecipes ?? new List<GIRecipeUpgradeBuilding>();
            // For example, starting levels 2, 0 and 1 become 0, 1, 2, giving a progression of
            // acquire, 0→, 1→, 2→. Because List.Sort is unstable, recipes with equal starting
            // levels have no fixed order.
            _upgradeRecipes.Sort(StartingLevelComparer);
            //Transform the recipe upgrade list in a progression list that has the unlock recipe in the first position.
            _buildingProgression = new List<GIRecipe>(_upgradeRecipes.Count + 1) {_unlockRecipe};
            for (int i = 0, c = _upgradeRecipes.Count; i < c; ++i)
            {
                _buildingProgression.Add(_upgradeRecipes[i]);
            }

            // The as cast yields null when the player has no such item, and a null PlayerItem is
            // what every other member treats as not owned.
            PlayerItem = _inventoryFacade.GetItem(gameItem.Id) as PlayerItemBuilding;

            GameItem = gameItem;
            RequiredMaterials = new List<MaterialDataInfo>();
            // Only the first related region is used, so an empty RelatedRegionList throws here.
            Region = _gameItemFacade.GetGameItemById(GameItem.RelatedRegionList[0], GameItemType.Region) as GIRegion;
            // This must come after PlayerItem and RequiredMaterials are assigned, because it reads
            // the first and fills the second.
            CalculatePurchaseCost();
        }

        private bool _hasOwner
        {
            // The && short-circuits, so the cast to GIHouseBuilding runs only once the type is
            // confirmed to be a house.
            get { return GameItem.Type == GameItemType.BuildingHouse && ((GIHouseBuilding) GameItem).OwnerIds.Count > 0; }
        }

        public string Name
        {
            get { return GameItem.Name + "_name"; }
        }

        /// <summary>
        /// This sorts in ascending order of starting level.
        /// </summary>
        private int StartingLevelComparer(GIRecipeUpgradeBuilding x, GIRecipeUpgradeBuilding y)
        {
            if (x.StartingLevel < y.StartingLevel) return -1;
            if (x.StartingLevel > y.StartingLevel) return 1;
            return 0;
        }

        private void CalculatePurchaseCost()
        {
            // When the building is owned or has no acquire recipe, PurchaseCost stays 0 and
            // RequiredMaterials stays empty.
            if (PlayerItem != null || _unlockRecipe == null) return;

            PurchaseCost = 0;

            GIRecipeAcquireBuilding recipe = null;
            var recipeAcquireBuilding = _unlockRecipe;
            // This first pass only checks whether gold is an ingredient at all. A recipe without
            // gold leaves the cost at 0 and the materials list empty.
            for (var a = 0; a < recipeAcquireBuilding.Ingredients.Count; ++a)
            {
                if (recipeAcquireBuilding.Ingredients[a].ItemId == _inventoryFacade.Currency.GoldId)
                {
                    recipe = recipeAcquireBuilding;
                    break;
                }
            }

            if (recipe == null) return;

            // Gold goes to PurchaseCost and every other ingredient becomes a material. For
            // example, gold 500 and wood 20 give PurchaseCost 500 and one wood material of 20. If
            // gold appears twice, the last amount wins.
            for (var b = 0; b < recipe.Ingredients.Count; ++b)
            {
                var ingredient = recipe.Ingredients[b];
                if (ingredient.ItemId == _inventoryFacade.Currency.GoldId)
                {
                    PurchaseCost = ingredient.Amount;
                    continue;
                }

                RequiredMaterials.Add(new MaterialDataInfo(ingredient.ItemId, ingredient.Amount, _inventoryFacade, _gameItemFacade));
            }
        }

        public List<MaterialDataInfo> RequiredMaterials { get; private set; }

        public List<MaterialDataInfo> UpgradeRequiredMaterials(string recipeId)
        {
            // Upgrade recipes are searched first and the acquire recipe second; an unknown id
            // returns null. Unlike RequiredMaterials, the result includes the gold ingredient.
            var recipe = (GIRecipe)_upgradeRecipes.Find(i => i.Id == recipeId) ??
                         (_unlockRecipe.Id == recipeId ? _unlockRecipe : null);

            return null == recipe ? null : recipe.Ingredients.Select(i => new MaterialDataInfo(_gameItemFacade.GetGameItemById(i.ItemId, GameItemType.Unknown), i.Amount, _inventoryFacade)).ToList();
        }

        public GIRegion Region { get; private set; }
        public PlayerItemBuilding PlayerItem { get; private set; }

        /// <summary>
        /// Every building of this kind the player owns.
        /// </summary>
        public List<PlayerItemBuilding> PlayerItems
        {
            // The list is rebuilt from the inventory on every read, so it reflects purchases made
            // after construction.
            get { return _inventoryFacade.GetItemsByType(Inventory.Enumerations.EPlayerItemType.Building).OfType<PlayerItemBuilding>().Where(i => i.ItemId == GameItem.Id).ToList(); }
        }
        public GIBuilding GameItem { get; private set; }
        public string GoldId
        {
            get { return _inventoryFacade.Currency.GoldId; }
        }

        public int Gold
        {
            get { return _inventoryFacade.Currency.Gold; }
        }

        public int PurchaseCost { get; private set; }

        public int UpgradeCost(string playerItemId)
        {
            // This returns 0 when the building is not owned, when it is at maximum level, or when
            // the matching recipe has no gold ingredient.
            if (PlayerItem == null) return 0;

            // The match uses the owned building's current level. For example, at level 3 the
            // recipe with StartingLevel 3 costing 1200 gold gives 1200.
            var nextRecipe = _upgradeRecipes.Find(item => item.StartingLevel == PlayerItem.Level);
            if (nextRecipe == null) return 0;

            for (var i = 0; i < nextRecipe.Ingredients.Count; ++i)
            {
                if (nextRecipe.Ingredients[i].ItemId == _inventoryFacade.Currency.GoldId)
                {
                    return nextRecipe.Ingredients[i].Amount;
                }
            }

            return 0;
        }

        public bool HasRecipe
        {
            get { return !(_unlockRecipe == null); }
        }

        public List<GIRecipe> GetBuildingProgressionRecipes()
        {
            return _buildingProgression;
        }

        public bool IsPurchaseAvailable
        {
            get { return PlayerItem == null && _unlockRecipe != null; }
        }

        public bool CanPurchase
        {
            get
            {
                if (PlayerItem == null && _unlockRecipe != null)
                {
                    bool hasResource = true;
                    // Every ingredient, gold included, is compared with the held quantity, and the
                    // first shortfall stops the check.
                    for (int i = 0, c = _unlockRecipe.Ingredients.Count; i < c; ++i)
                    {
                        if (_unlockRecipe.Ingredients[i].Amount > _inventoryFacade.GetItemQuantity(_unlockRecipe.Ingredients[i].ItemId))
                        {
                            hasResource = false;
                            break;
                        }
                    }

                    if (hasResource) return true;
                }

                return false;
            }
        }

        public bool CanUpgradeThisBuilding
        {
            get { return PlayerItem != null && CanUpgrade(PlayerItem.PlayerItemId); }
        }

        public bool HasAnyAvailableOwner
        {
            get { return HasAnyAvailableOwnerNonAlloc(); }
        }

        public bool CanUpgrade(string playerItemId)
        {
            // MaximumLevel is also true when the building is not owned, so an unowned building
            // never reports as upgradable.
            if (MaximumLevel(playerItemId))
            {
                return false;
            }

            // The gold ingredient is checked here together with the materials, through
            // UserQuantity against RequiredQuantity.
            var requiredMaterials = UpgradeRequiredMaterials(UpgradeRecipe(playerItemId).Id);

            for (var i = 0; i < requiredMaterials.Count; ++i)
            {
                var material = requiredMaterials[i];
                if (material.UserQuantity < material.RequiredQuantity)
                {
                    return false;
                }
            }

            return true;
        }

        public bool MaximumLevel(string playerItemId)
        {
            // This is true both when no upgrade recipe starts at the current level and when the
            // building is not owned.
            return UpgradeRecipe(playerItemId) == null;
        }

        public short NextLevel(string playerItemId)
        {
            // 0 stands for "no next level".
            return MaximumLevel(playerItemId) ? (short)0 : UpgradeRecipe(playerItemId).TargetLevel;
        }

        public GIRecipeUpgradeBuilding UpgradeRecipe(string playerItemId)
        {
            // Find returns the first recipe, in sorted order, whose StartingLevel equals the owned
            // item's level.
            return null == PlayerItem ? null : _upgradeRecipes.Find(item => item.StartingLevel == PlayerItem.Level);
        }

        public int RewardAmount(int level)
        {
            var recipes = GetBuildingProgressionRecipes();
            // A level beyond the progression returns 0. Level 0 reads the acquire recipe's
            // rewards.
            if (level >= recipes.Count) return 0;

            var exp = 0;
            var giRecipe = recipes[level];
            // Only guaranteed items of type AccountExperience count, and each adds its Max amount.
            for (var i = 0; i < giRecipe.RewardReference.GuaranteedItems.Length; ++i)
            {
                if (giRecipe.RewardReference.GuaranteedItems[i].GetGameItem().Type == GameItemType.AccountExperience)
                {
                    exp += giRecipe.RewardReference.GuaranteedItems[i].Max;
                }
            }

            return exp;
        }

        public List<CharacterDataInfo> GetOwners()
        {
            // A building that is not a house, or a house with no owner ids, gets a fresh empty
            // list.
            return _hasOwner ? _characterFacade.GetCharactersByGameItemId(((GIHouseBuilding) GameItem).OwnerIds) : new List<CharacterDataInfo>();
        }

        public void GetOwnersNonAlloc(IList<CharacterDataInfo> list)
        {
            // With no owners the list is returned untouched.
            if (!_hasOwner) return;

            _characterFacade.GetCharactersByGameItemIdNonAlloc(((GIHouseBuilding) GameItem).OwnerIds, list);
        }

        private bool HasAnyAvailableOwnerNonAlloc()
        {
            // The pooled list goes back to its pool when the using block ends, including on the
            // early return.
            using (var owners = Branevia.Pepe.Battle.Common.PooledList<CharacterDataInfo>.Get())
            {
                GetOwnersNonAlloc(owners);
                for (var i = 0; i < owners.Count; ++i)
                {
                    if (owners[i].Unlocked)
                        return true;
                }
            }
            return false;
        }

        public List<CharacterDataInfo> GetAvailableOwners()
        {
            var availableOwnersList = new List<CharacterDataInfo>();
            var ownersList = GetOwners();

            for (var i = 0; i < ownersList.Count; ++i)
            {
                // Only unlocked characters are kept, in owner order.
                if (ownersList[i].Unlocked)
                    availableOwnersList.Add(ownersList[i]);
            }

            return availableOwnersList;
        }

        public void Unlock(PlayerItemBuilding playerItemBuilding)
        {
            // Only the first assignment takes effect. PurchaseCost and RequiredMaterials are not
            // recomputed, so they keep the values from construction.
            if (PlayerItem == null)
                PlayerItem = playerItemBuilding;
        }
    }
}
