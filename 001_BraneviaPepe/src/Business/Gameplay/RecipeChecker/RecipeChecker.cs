/*
 * Checks a player's inventory against recipe costs. The store and inventory facades are resolved
 * lazily from ServiceFactory on first use, and Reset replaces the lazy holders so the next access
 * resolves them again. Ingredient lists can be checked for shortfalls in four token and currency
 * kinds, and id-to-amount dictionaries for shortfalls by item id. CanPurchase gives a yes or no
 * answer for a list or a recipe.
 */
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.Util;
using Frictionless;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.RecipeChecker
{
	public static class RecipeChecker
	{
		private static LazyObject<StoreFacade> _storeFacade;
		private static LazyObject<InventoryFacade> _inventoryFacade;

		static RecipeChecker()
		{
			Reset();
		}

		public static void Reset()
		{
			_storeFacade = new LazyObject<StoreFacade>(ServiceFactory.Instance.Resolve<StoreFacade>);
			_inventoryFacade = new LazyObject<InventoryFacade>(ServiceFactory.Instance.Resolve<InventoryFacade>);
		}

		/// <summary>
		/// Uses the first ingredient whose ItemId matches, and an item the recipe doesn't require
		/// counts as enough. Needing 100 gold while holding 80 returns false.
		/// </summary>
		private static bool EnoughRecipeItem( IList<RecipeIngredient> recipeIngredients, int currentAmount, string itemId )
		{
			for (int i = 0; i < recipeIngredients.Count; i++)
			{
				if (recipeIngredients[i].ItemId == itemId)
				{
					return (recipeIngredients[i].Amount <= currentAmount);
				}
			}

			return true;
		}

		public static IList<EStoreElement> GetInsufficientStoreElements(IList<RecipeIngredient> recipeIngredients)
		{
			var    inventory = _inventoryFacade.Value;
			var    ret       = new List<EStoreElement>();

            var currentRecipeIngredients = recipeIngredients;
			
			// Shortfalls are reported in the order golden tickets, tickets, gold, gems.
			if( !EnoughRecipeItem(currentRecipeIngredients, inventory.Token.GoldenTickets, inventory.Token.GoldenTickedId) )
			{
				ret.Add(EStoreElement.GoldenTicket);
			}

			if( !EnoughRecipeItem(currentRecipeIngredients, inventory.Token.Tickets, inventory.Token.TickedId) )
			{
				ret.Add(EStoreElement.NormalTicket);
			}

			if( !EnoughRecipeItem(currentRecipeIngredients, inventory.Currency.Gold, inventory.Currency.GoldId) )
			{
				ret.Add(EStoreElement.Gold);
			}

			if( !EnoughRecipeItem(currentRecipeIngredients, inventory.Currency.Gem, inventory.Currency.GemId) )
			{
				ret.Add(EStoreElement.Gem);
			}

			return( ret );
		}
		
		public static IList<string> GetInsufficientResources(Dictionary<string, int> ingredients)
		{
			var    inventory = _inventoryFacade.Value;
			var    ret       = new List<string>();
			
			
			foreach (var ingredient in ingredients)
			{
				var playerItem = inventory.GetItem(ingredient.Key);
				// An item missing from the inventory counts as zero held.
				var quantity   = playerItem != null ? playerItem.Quantity : 0;

				if( quantity < ingredient.Value )
				{
					ret.Add(ingredient.Key);
				}
			}
			
			return( ret );
		}

		/// <summary>
		/// Stops at the first short item. Each entry is compared on its own against the full
		/// quantity held, so two entries of 60 for an item held at 100 both pass.
		/// </summary>
		public static bool CanPurchase(List<RecipeIngredient> requiredItems)
		{
			var inventory = _inventoryFacade.Value;
			
			for (var i = 0; i < requiredItems.Count; i++)
			{
				var currentRequiredItem = requiredItems[i];
				
				var playerItem = inventory.GetItem(currentRequiredItem.ItemId);
				var quantity   = playerItem != null ? playerItem.Quantity : 0;

				if( quantity < currentRequiredItem.Amount )
				{
					return( false );
				}
			}

			return(true);
		}

		public static bool CanPurchase(GIRecipe recipe)
		{
			bool ret;
            // The pooled list is disposed when the using block ends, so the result is computed
            // inside it.
            using( var requiredItems = PooledList<RecipeIngredient>.Get() )
            {
                _storeFacade.Value.GetRequiredItemsListNonAlloc( recipe, requiredItems);

                ret = CanPurchase(requiredItems);
            }

			return( ret );
		}
	}

}
