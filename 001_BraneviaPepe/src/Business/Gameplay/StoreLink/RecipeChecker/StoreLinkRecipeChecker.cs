/*
 * Compares recipe requirements against the player's inventory and reports what is short.
 * GetInsufficientStoreElements checks four fixed store currencies, golden tickets, tickets, gold
 * and gems, against the amounts a recipe asks for. GetInsufficientResources checks arbitrary
 * ingredients, but only those whose game item type is a character piece or a material.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;


namespace Branevia.Pepe.Business.Gameplay.StoreLink.RecipeChecker
{
    public class StoreLinkRecipeChecker : IRecipeChecker
    {
        /// <summary>
        /// Resolved once from the service factory at construction.
        /// </summary>
        private readonly InventoryFacade _inventory;

        public StoreLinkRecipeChecker()
        {
            _inventory = Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>();
        }

        private bool EnoughRecipeItem(IEnumerable<RecipeRequiredItem> recipe, int currentAmount, string itemId)
        {
            var requiredItem = recipe.FirstOrDefault(i => i.ItemId == itemId);
            // An item the recipe does not list counts as enough, and only the first entry with a
            // matching id is compared; if the recipe asks for 50 and the player has 30, this
            // returns false.
            return requiredItem == null || requiredItem.Amount <= currentAmount;
        }
        
        public IList<EStoreElement> GetInsufficientStoreElements(IEnumerable<RecipeRequiredItem> recipe)
        {
            var insufficientStoreElements = new List<EStoreElement>();
            // Materialized once because the recipe is scanned up to four times.
            var recipeArray = recipe as RecipeRequiredItem[] ?? recipe.ToArray();
            if (!EnoughRecipeItem(recipeArray, _inventory.Token.GoldenTickets, _inventory.Token.GoldenTickedId))
            {
                insufficientStoreElements.Add(EStoreElement.GoldenTicket);
            }
            if (!EnoughRecipeItem(recipeArray, _inventory.Token.Tickets, _inventory.Token.TickedId))
            {
                insufficientStoreElements.Add(EStoreElement.NormalTicket);
            }
            if (!EnoughRecipeItem(recipeArray, _inventory.Currency.Gold, _inventory.Currency.GoldId))
            {
                insufficientStoreElements.Add(EStoreElement.Gold);
            }
            if (!EnoughRecipeItem(recipeArray, _inventory.Currency.Gem, _inventory.Currency.GemId))
            {
                insufficientStoreElements.Add(EStoreElement.Gem);
            }

            return insufficientStoreElements;
        }

        public IList<string> GetInsufficientResources(Dictionary<string, int> ingredients)
        {
            // Resolved on every call, unlike the inventory.
            var gameItemFaced = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>();
            var itemsWithoutAmountNeeded = new List<string>();

            foreach (var ingredientInventory in ingredients)
            {
                var item = gameItemFaced.GetGameItemById(ingredientInventory.Key ,GameItemType.Unknown);
                // Items of any other type are never reported, whatever their amount.
                if (item.Type == GameItemType.CharacterPiece || item.Type == GameItemType.Material)
                {
                    var playerItem = _inventory.GetItem(item.Id);
                    // An ingredient the player does not own counts as 0, so any positive
                    // requirement reports it.
                    var amount = playerItem?.Quantity ?? 0;
                    if (amount < ingredientInventory.Value)
                        itemsWithoutAmountNeeded.Add(ingredientInventory.Key);
                }
            }

            return itemsWithoutAmountNeeded;
        }
    }
}
