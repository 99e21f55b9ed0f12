/*
 * Bundles the fields that fourteen recipe transport types share into one value, together with a
 * reward dictionary supplied by the caller. Each constructor overload takes a different recipe
 * type and copies the same four members from it, so code that needs only these common fields can
 * accept this struct instead of branching on the recipe type. The compiler picks the overload from
 * the static type of the recipe argument. The lists and the dictionary are stored as references,
 * so this struct and the recipe it came from share them.
 */
using System.Collections.Generic;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Alliance;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Character;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Consumable.Potion;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Crate;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Gacha;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Mission.Action;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Placeable.Building;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Player;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes
{
	/// <summary>
	/// Because this is a struct, assigning or passing it copies only the field values, and the two
	/// lists and the dictionary stay shared between copies. A default instance has false and null
	/// in every field, so readers should not assume the lists are set unless one of the
	/// constructors ran.
	/// </summary>
	public struct RecipeCtorData
	{
		public bool IgnorePlayerLevelRequirement;
		/// <summary>
		/// Stored exactly as the recipe holds it; nothing here checks that this key exists in
		/// DataSource.
		/// </summary>
		public string RewardReference;
		/// <summary>
		/// This is the recipe's own list instance, not a copy, so adding to or clearing it also
		/// changes the recipe.
		/// </summary>
		public List<string> ApplicableTo;
		/// <summary>
		/// Shared with the recipe in the same way as ApplicableTo.
		/// </summary>
		public List<TRecipeIngredient> Ingredients;
		/// <summary>
		/// This is the only field that does not come from the recipe, which is why every overload
		/// takes it as a separate first argument.
		/// </summary>
		public Dictionary<string, GIReward> DataSource;

		/// <summary>
		/// Every overload below repeats these five assignments for another recipe type. A field
		/// added to the struct has to be assigned in each of the fourteen constructors as well.
		/// </summary>
		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TAcquireBuildingRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}

		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TUpgradeCharacterEvolutionRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}

		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TClaimActionRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}

		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TConsumePotionRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}

		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TCreateAllianceRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}

		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TInstantClaimActionRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}

		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TInstantOpenCrateRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}

		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TOpenCrateRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}

		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TOpenGachaRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}

		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TUnlockCharacterRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}

		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TUpgradeBuildingRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}

		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TUpgradeCharacterLevelRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}

		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TUpgradeCharacterQualityRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}

		/// <summary>
		/// These are the same five assignments as in every other overload. No overload validates or
		/// transforms what it copies, so empty or null lists on the recipe arrive here unchanged.
		/// </summary>
		public RecipeCtorData(Dictionary<string, GIReward> dataSource, TUpgradePlayerLevelRecipe recipe)
		{
			this.IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			this.RewardReference = recipe.RewardReference;
			this.ApplicableTo = recipe.ApplicableTo;
			this.Ingredients = recipe.Ingredients;
			this.DataSource = dataSource;
		}
	}
}
