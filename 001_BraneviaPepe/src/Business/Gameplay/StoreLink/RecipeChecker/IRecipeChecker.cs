/*
 * Reports the store elements or named resources that fall short for a recipe; both input
 * parameters are marked NotNull.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Branevia.Pepe.Business.Gameplay.StoreLink.RecipeChecker
{
	public interface IRecipeChecker
	{
		IList<EStoreElement> GetInsufficientStoreElements([NotNull] IEnumerable<RecipeRequiredItem> recipeItems);

		IList<string> GetInsufficientResources([NotNull] Dictionary<string, int> recipeItems);
	}
}
