/*
 * Defines recipe models built from transport recipe records. The GIRecipe base turns the shared
 * fields in RecipeCtorData into an ingredient list, a set of applicable item-type hashes and a
 * reward resolved by id from a reward dictionary. Each subclass fixes its GameItemType and copies
 * the fields of its own recipe kind. Each Copy override copies its own fields, then calls the base
 * Copy, so subclass, GIRecipe and GIBaseItem fields update in that order. A source that is not of
 * the overriding class's type leaves the target unchanged.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Common.Util.Collections;
using Thrift.Collections;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes
{
	/// <summary>
	/// One ingredient requirement, an item id and an amount. The GIRecipe constructor creates a new
	/// instance for each transport ingredient.
	/// </summary>
	public class RecipeIngredient
	{
		public string ItemId;
		public int Amount;
	}

	[Serializable]
	public abstract class GIRecipe : GIBaseItem
	{
		/// <summary>
		/// The id, name, level and asset map go to GIBaseItem, and the rest is read from ctorData.
		/// Ingredients and RewardReference may stay null, while ApplicableToHash is always created.
		/// </summary>
		protected GIRecipe(
			string id, 
			string name, 
			short requiredPlayerLevel, 
			Dictionary<global::Pepe.Client.Services.Transport.Data.Game.Config.Asset.TEAssetType, string> assetsMap,
			RecipeCtorData ctorData) : base(id, name, requiredPlayerLevel, assetsMap)
		{
			this.IgnorePlayerLevelRequirement = ctorData.IgnorePlayerLevelRequirement;
			this.ApplicableToHash = new HashSet<int>();
			if (ctorData.ApplicableTo != null)
			{
				foreach (var itemType in ctorData.ApplicableTo)
				{
					// Only hash codes of the item types are stored, so a membership test must hash
					// its own value the same way. Duplicate types collapse to one entry.
					this.ApplicableToHash.Add(itemType.GetHashCode());
				}
			}

			// With no ingredients from the server, Ingredients stays null.
			if (ctorData.Ingredients != null)
			{
				// Capacity is set to the transport count up front, and entries keep transport
				// order.
				this.Ingredients = new List<RecipeIngredient>(ctorData.Ingredients.Count);
				for (int i = 0; i < ctorData.Ingredients.Count; i++)
				{
					this.Ingredients.Add(new RecipeIngredient()
					{
						ItemId = ctorData.Ingredients[i].ItemId,
						Amount = ctorData.Ingredients[i].Amount
					});
				}
			}

			// RewardReference stays null when the data source or the reward id is missing, or when
			// the id is not a key in the data source.
			if (ctorData.DataSource != null && ctorData.RewardReference != null)
			{
				GIReward item = null;
				if (ctorData.DataSource.TryGetValue(ctorData.RewardReference, out item))
				{
					this.RewardReference = item;
				}
			}
		}

		public bool IgnorePlayerLevelRequirement { get; private set; }
		public GIReward RewardReference { get; private set; }
		public HashSet<int> ApplicableToHash { get; private set; }
		public List<RecipeIngredient> Ingredients { get; private set; }

		/// <summary>
		/// Overwrites this recipe with another recipe's shared fields while keeping this object. It
		/// accepts any GIRecipe, so a subclass without its own override takes these fields from a
		/// recipe of any kind. RewardReference and each RecipeIngredient are the source's
		/// instances, not copies. The hash set and the list are refilled in place.
		/// </summary>
		public override void Copy(GIModel newItem)
		{
			GIRecipe recipe = newItem as GIRecipe;
			if (recipe == null)
			{
				return;
			}
			
			IgnorePlayerLevelRequirement = recipe.IgnorePlayerLevelRequirement;
			RewardReference = recipe.RewardReference;
			ApplicableToHash.Clear();
			foreach (var applicableTo in recipe.ApplicableToHash)
			{
				ApplicableToHash.Add(applicableTo);
			}
			// Ingredients can be null after construction, so it is created here. After Copy it is
			// always a list, which is empty when the source had none.
			if (Ingredients == null)
			{
				Ingredients = new List<RecipeIngredient>();
			}
			Ingredients.Clear();
			for (int i = 0; recipe.Ingredients != null && i < recipe.Ingredients.Count; i++)
			{
				Ingredients.Add(recipe.Ingredients[i]);
			}
			
			base.Copy(recipe);
		}
	}

	/// <summary>
	/// Adds only its GameItemType; the inherited GIRecipe Copy covers all of its data.
	/// </summary>
	[Serializable]
	public class GIRecipeAcquireBuilding : GIRecipe
	{
		public override GameItemType Type
		{
			get { return GameItemType.RecipeAcquireBuilding;}
		}

		public GIRecipeAcquireBuilding() : base(string.Empty, string.Empty, -1, null, default (RecipeCtorData))
		{
		}

		public GIRecipeAcquireBuilding(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Placeable.Building.TAcquireBuildingRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData(dataSource, obj))
		{
		}
	}

	/// <summary>
	/// Adds ingredient lists for each evolution level and the highest evolution level found among
	/// them.
	/// </summary>
	[Serializable]
	public class GIRecipeCharacterEvolution : GIRecipe
	{
		public override GameItemType Type
		{
			get { return GameItemType.RecipeCharacterEvolution; }
		}

		public int MaxEvolution { get; private set; }
		public Dictionary<int, List<KeyValuePair<string, int>>> EvolutionIngredientsPerEvoLevel { get; private set; }

		public GIRecipeCharacterEvolution() : base(string.Empty, string.Empty, -1, null, default (RecipeCtorData))
		{
		}

		/// <summary>
		/// Fills RecipeCtorData field by field from the transport object, rather than through the
		/// (dataSource, obj) constructor the other recipes use.
		/// </summary>
		public GIRecipeCharacterEvolution(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Character.TUpgradeCharacterEvolutionRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData()
		{
			IgnorePlayerLevelRequirement = obj.IgnorePlayerLevelRequirement,
			RewardReference = obj.RewardReference,
			ApplicableTo = obj.ApplicableTo,
			Ingredients = obj.Ingredients,
			DataSource = dataSource
		})
		{
			EvolutionIngredientsPerEvoLevel = new Dictionary<int, List<KeyValuePair<string, int>>>();
			// MaxEvolution starts at 1 and rises to the largest key in EvolutionIngredientMap.
			// Keys 2, 3 and 5 give 5, while an empty map, or keys no higher than 1, leave it at 1.
			MaxEvolution = 1;
			foreach (var pair in obj.EvolutionIngredientMap)
			{
				List<KeyValuePair<string, int>> ingredients = new List<KeyValuePair<string, int>>();
				foreach (var ingredient in pair.Value)
				{
					// Each transport ingredient becomes a pair of item reference and amount, in
					// transport order.
					ingredients.Add(new KeyValuePair<string, int>(ingredient.GenericItemReference, ingredient.GenericItemAmount));
				}
				EvolutionIngredientsPerEvoLevel.Add(pair.Key, ingredients);
				MaxEvolution = Mathf.Max(MaxEvolution, pair.Key);
			}
		}

		/// <summary>
		/// The level lists are the source's own List instances, so a later change to one of them
		/// also shows in the source recipe.
		/// </summary>
		public override void Copy(GIModel newItem)
		{
			GIRecipeCharacterEvolution recipe = newItem as GIRecipeCharacterEvolution;
			if (recipe == null)
			{
				return;
			}
			
			MaxEvolution = recipe.MaxEvolution;
			// The null guard covers an instance built by the parameterless constructor, which
			// never creates this dictionary.
			if (EvolutionIngredientsPerEvoLevel == null)
			{
				EvolutionIngredientsPerEvoLevel = new Dictionary<int, List<KeyValuePair<string, int>>>();
			}
			EvolutionIngredientsPerEvoLevel.Clear();
			foreach (var pair in recipe.EvolutionIngredientsPerEvoLevel)
			{
				EvolutionIngredientsPerEvoLevel.Add(pair.Key, pair.Value);
			}
			
			base.Copy(recipe);
		}
	}

	/// <summary>
	/// Has no parameterless constructor, so it can only be built from a transport record; the
	/// inherited Copy covers its data.
	/// </summary>
	[Serializable]
	public class GIRecipeClaimAction : GIRecipe
	{
		public override GameItemType Type
		{
			get { return GameItemType.RecipeClaimAction; }
		}

		public GIRecipeClaimAction(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Mission.Action.TClaimActionRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData(dataSource, obj))
		{
		}
	}

	/// <summary>
	/// LevelMultipliers is indexed by level, so LevelMultipliers[level] holds the multiplier for
	/// that level.
	/// </summary>
	[Serializable]
	public class GIRecipeConsumePotion : GIRecipe
	{
		public override GameItemType Type
		{
			get{ return GameItemType.RecipeConsumePotion;}
		}

		public List<double> LevelMultipliers;

		public GIRecipeConsumePotion() : base(string.Empty, string.Empty, -1, null, default (RecipeCtorData))
		{
		}

		public GIRecipeConsumePotion(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Consumable.Potion.TConsumePotionRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData(dataSource, obj))
		{
			// Starts with no entries and room for 128.
			LevelMultipliers = new List<double>(128);

			// The decimal-precision multipliers are used when present and non-empty; otherwise
			// IngredientMultipliers is read. The two sources are never mixed.
			if (obj.FloatIngredientMultiplier != null && obj.FloatIngredientMultiplier.Count > 0)
			{
				foreach (var multiplier in obj.FloatIngredientMultiplier)
				{
					// The writes below index up to MaxLevel, which needs Count above MaxLevel, so
					// EnsureCapacity is called first with MaxLevel + 1 and 1d. Each range sets
					// levels MinLevel through MaxLevel inclusive. A range 3..5 with 1.5 sets
					// entries 3, 4 and 5, and a later overlapping range overwrites them.
					LevelMultipliers.EnsureCapacity(multiplier.LevelRange.MaxLevel + 1, 1d);
					for (int i = multiplier.LevelRange.MinLevel; i <= multiplier.LevelRange.MaxLevel; i++)
					{
						LevelMultipliers[i] = multiplier.MultiplierWithDecimalPrecision;
					}
				}
			}
			else
			{
				foreach (var multiplier in obj.IngredientMultipliers)
				{
					LevelMultipliers.EnsureCapacity(multiplier.LevelRange.MaxLevel + 1, 1d);
					for (int i = multiplier.LevelRange.MinLevel; i <= multiplier.LevelRange.MaxLevel; i++)
					{
						LevelMultipliers[i] = multiplier.Multiplier;
					}
				}
			}
		}
		
		public override void Copy(GIModel newItem)
		{
			GIRecipeConsumePotion recipe = newItem as GIRecipeConsumePotion;
			if (recipe == null)
			{
				return;
			}
			
			// Unlike the other overrides, this assigns the source's list itself, so both recipes
			// share one LevelMultipliers list afterwards.
			LevelMultipliers = recipe.LevelMultipliers;
			
			base.Copy(recipe);
		}
	}

	/// <summary>
	/// Adds only its GameItemType; the inherited GIRecipe Copy covers all of its data.
	/// </summary>
	[Serializable]
	public class GIRecipeCreateAlliance : GIRecipe
	{
		public override GameItemType Type { get { return GameItemType.RecipeCreateAlliance; } }
		public GIRecipeCreateAlliance() : base(string.Empty, string.Empty, -1, null, default (RecipeCtorData))
		{
		}

		public GIRecipeCreateAlliance(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Alliance.TCreateAllianceRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData(dataSource, obj))
		{
		}
	}

	/// <summary>
	/// Like GIRecipeClaimAction, it can only be built from a transport record and differs only in
	/// its GameItemType.
	/// </summary>
	[Serializable]
	public class GIRecipeInstantClaimAction : GIRecipe
	{
		public override GameItemType Type
		{
			get { return GameItemType.RecipeInstantClaimAction; }
		}

		public GIRecipeInstantClaimAction(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Mission.Action.TInstantClaimActionRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData(dataSource, obj))
		{
		}
	}

	/// <summary>
	/// Adds only its GameItemType; the inherited GIRecipe Copy covers all of its data.
	/// </summary>
	[Serializable]
	public class GIRecipeInstantOpenCrate : GIRecipe
	{
		public override GameItemType Type
		{
			get { return GameItemType.RecipeInstantOpenCrate; }
		}

		public GIRecipeInstantOpenCrate() : base(string.Empty, string.Empty, -1, null, default (RecipeCtorData))
		{
		}

		public GIRecipeInstantOpenCrate(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Crate.TInstantOpenCrateRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData(dataSource, obj))
		{
		}
	}

	/// <summary>
	/// Adds only its GameItemType; the inherited GIRecipe Copy covers all of its data.
	/// </summary>
	[Serializable]
	public class GIRecipeOpenCrate : GIRecipe
	{
		public override GameItemType Type
		{
			get { return GameItemType.RecipeOpenCrate; }
		}

		public GIRecipeOpenCrate() : base(string.Empty, string.Empty, -1, null, default (RecipeCtorData))
		{
		}

		public GIRecipeOpenCrate(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Crate.TOpenCrateRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData(dataSource, obj))
		{
		}
	}

	/// <summary>
	/// Adds only its GameItemType; the inherited GIRecipe Copy covers all of its data.
	/// </summary>
	[Serializable]
	public class GIRecipeOpenGacha : GIRecipe
	{

		public override GameItemType Type
		{
			get { return GameItemType.RecipeOpenGacha; }
		}

		public GIRecipeOpenGacha() : base(string.Empty, string.Empty, -1, null, default (RecipeCtorData))
		{
		}

		public GIRecipeOpenGacha(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Gacha.TOpenGachaRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData(dataSource, obj))
		{
		}
	}

	/// <summary>
	/// Adds TargetQuality from the transport record; its Copy moves that value before the shared
	/// fields.
	/// </summary>
	[Serializable]
	public class GIRecipeUnlockCharacter : GIRecipe
	{
		public override GameItemType Type
		{
			get { return GameItemType.RecipeUnlockCharacter; }
		}

		public short TargetQuality { get; private set; }

		public GIRecipeUnlockCharacter() : base(string.Empty, string.Empty, -1, null, default (RecipeCtorData))
		{
		}

		public GIRecipeUnlockCharacter(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Character.TUnlockCharacterRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData(dataSource, obj))
		{
			this.TargetQuality = obj.TargetQuality;
		}
		
		public override void Copy(GIModel newItem)
		{
			GIRecipeUnlockCharacter recipe = newItem as GIRecipeUnlockCharacter;
			if (recipe == null)
			{
				return;
			}
			
			TargetQuality = recipe.TargetQuality;
			
			base.Copy(recipe);
		}
	}

	/// <summary>
	/// Adds starting and target levels and the list of best possible rewards.
	/// </summary>
	[Serializable]
	public class GIRecipeUpgradeBuilding : GIRecipe
	{
		public override GameItemType Type
		{
			get { return GameItemType.RecipeUpgradeBuilding; }
		}

		public short StartingLevel { get; private set; }
		public short TargetLevel { get; private set; }
		public List<GIItemDropEntity> BestPossibleRewards { get; private set; }
		
		public GIRecipeUpgradeBuilding() : base(string.Empty, string.Empty, -1, null, default (RecipeCtorData))
		{
		}

		public GIRecipeUpgradeBuilding(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Placeable.Building.TUpgradeBuildingRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData(dataSource, obj))
		{
			this.StartingLevel = obj.StartingLevel;
			this.TargetLevel = obj.TargetLevel;

			// Each transport drop is wrapped in a new GIItemDropEntity, keeping transport order,
			// and the list is sized to the count up front.
			int itemDropEntityCount = obj.BestPossibleRewards.Count;
			this.BestPossibleRewards = new List<GIItemDropEntity>(itemDropEntityCount);
			for (int j = 0; j < itemDropEntityCount; j++)
			{
				this.BestPossibleRewards.Add(new GIItemDropEntity(obj.BestPossibleRewards[j]));
			}
		}
		
		/// <summary>
		/// Shares the source's GIItemDropEntity instances. The list itself is refilled in place,
		/// and it is created first when this instance came from the parameterless constructor.
		/// </summary>
		public override void Copy(GIModel newItem)
		{
			GIRecipeUpgradeBuilding recipe = newItem as GIRecipeUpgradeBuilding;
			if (recipe == null)
			{
				return;
			}
			
			StartingLevel = recipe.StartingLevel;
			TargetLevel = recipe.TargetLevel;
			if (BestPossibleRewards == null)
			{
				BestPossibleRewards = new List<GIItemDropEntity>();
			}
			BestPossibleRewards.Clear();
			for (int i = 0; recipe.BestPossibleRewards != null && i < recipe.BestPossibleRewards.Count; i++)
			{
				BestPossibleRewards.Add(recipe.BestPossibleRewards[i]);
			}
			
			base.Copy(recipe);
		}
	}

	/// <summary>
	/// Adds only its GameItemType; the inherited GIRecipe Copy covers all of its data.
	/// </summary>
	[Serializable]
	public class GIRecipeUpgradeCharacterLevel : GIRecipe
	{
		public override GameItemType Type
		{
			get { return GameItemType.RecipeUpgradeCharacterLevel; }
		}

		public GIRecipeUpgradeCharacterLevel() : base(string.Empty, string.Empty, -1, null, default (RecipeCtorData))
		{
		}

		public GIRecipeUpgradeCharacterLevel(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Character.TUpgradeCharacterLevelRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData(dataSource, obj))
		{
		}
	}

	/// <summary>
	/// Adds starting and target quality, and both are copied by its Copy override.
	/// </summary>
	[Serializable]
	public class GIRecipeUpgradeCharacterQuality : GIRecipe
	{
		public override GameItemType Type
		{
			get { return GameItemType.RecipeUpgradeCharacterQuality; }
		}

		public short StartingQuality { get; private set; }
		public short TargetQuality { get; private set; }

		public GIRecipeUpgradeCharacterQuality() : base(string.Empty, string.Empty, -1, null, default (RecipeCtorData))
		{
		}

		public GIRecipeUpgradeCharacterQuality(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Character.TUpgradeCharacterQualityRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData(dataSource, obj))
		{
			this.StartingQuality = obj.StartingQuality;
			this.TargetQuality = obj.TargetQuality;
		}
		
		public override void Copy(GIModel newItem)
		{
			GIRecipeUpgradeCharacterQuality recipe = newItem as GIRecipeUpgradeCharacterQuality;
			if (recipe == null)
			{
				return;
			}
			
			StartingQuality = recipe.StartingQuality;
			TargetQuality = recipe.TargetQuality;
			
			base.Copy(recipe);
		}
	}

	/// <summary>
	/// Adds only its GameItemType; the inherited GIRecipe Copy covers all of its data.
	/// </summary>
	[Serializable]
	public class GIRecipeUpgradePlayerLevel : GIRecipe
	{
		public override GameItemType Type
		{
			get { return GameItemType.RecipeUpgradePlayerLevel; }
		}

		public GIRecipeUpgradePlayerLevel() : base(string.Empty, string.Empty, -1, null, default (RecipeCtorData))
		{
		}

		public GIRecipeUpgradePlayerLevel(Dictionary<string, GIReward> dataSource, global::Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Player.TUpgradePlayerLevelRecipe obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap, new RecipeCtorData(dataSource, obj))
		{
		}
	}
}
