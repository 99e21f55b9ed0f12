// Stand-in for the game's server: the recipe processor, which answers the client's Process*Recipe requests (a crate's open, Bank.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Service.Recipe.Alliance;
using Pepe.Client.Services.Service.Recipe.Character;
using Pepe.Client.Services.Service.Recipe.Consumable.Potion;
using Pepe.Client.Services.Service.Recipe.Mission.Action;
using Pepe.Client.Services.Service.Recipe.Placeable.Building;
using Pepe.Client.Services.Service.Recipe.Player;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.QualifiedResource.CharacterPiece;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Alliance;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Character;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Consumable.Potion;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Mission.Action;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Placeable.Building;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Player;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Alliance;
using Pepe.Client.Services.Transport.Recipe.Character;
using Pepe.Client.Services.Transport.Recipe.Consumable.Potion;
using Pepe.Client.Services.Transport.Recipe.Mission.Action;
using Pepe.Client.Services.Transport.Recipe.Placeable.Building;
using Pepe.Client.Services.Transport.Recipe.Player;

namespace GameServer
{
    /// <summary>
    /// The recipe processor. A recipe (a game item of a recipe kind) names what it applies to (ApplicableTo: game
    /// item ids), its ingredients (items and amounts that it takes from the player) and its reward (given as drops).
    /// Each kind of recipe then does its own part to the item it is processed on (a character's quality, a crate
    /// opened, ...): that part is the recipe kind's <see cref="Effect{TRecipe}"/>, registered by the area it belongs to.
    /// </summary>
    public static class Recipes
    {
        private static readonly Dictionary<Type, Delegate> Effects = new Dictionary<Type, Delegate>();
        private static readonly Dictionary<Type, Func<Call, object, int, int>> Costs = new Dictionary<Type, Func<Call, object, int, int>>();

        /// <summary>What the recipe kind does to the item it is processed on (a player item, or null when the request names a game item).</summary>
        public static void Effect<TRecipe>(Action<Call, TRecipe, object> effect) where TRecipe : class
        {
            Effect<TRecipe>((call, recipe, target) =>
            {
                effect(call, recipe, target);
                return new List<TItemDrop>();
            });
        }

        /// <summary>An effect that gives drops of its own (a level's reward), which go before the recipe's reward.</summary>
        public static void Effect<TRecipe>(Func<Call, TRecipe, object, List<TItemDrop>> effect) where TRecipe : class
        {
            Effects[typeof(TRecipe)] = effect;
        }

        /// <summary>What the recipe kind takes of an ingredient's amount for the item it is processed on, where not the whole amount.</summary>
        public static void Cost<TRecipe>(Func<Call, object, int, int> cost) where TRecipe : class
        {
            Costs[typeof(TRecipe)] = cost;
        }

        public static void Register(Server server)
        {
            server.Handle<ProcessAcquireBuildingRecipe>(call =>
            {
                var request = call.Get<TAcquireBuildingRecipeRequest>();
                return Process<TAcquireBuildingRecipe>(call, request.RecipeId, request.BuildingId);
            });
            server.Handle<ProcessUpgradeBuildingRecipe>(call =>
            {
                var request = call.Get<TUpgradeBuildingRecipeRequest>();
                return Process<TUpgradeBuildingRecipe>(call, request.RecipeId, request.PlayerBuildingId);
            });
            server.Handle<ProcessClaimActionRecipe>(call =>
            {
                var request = call.Get<TClaimActionRecipeRequest>();
                return Process<TClaimActionRecipe>(call, request.RecipeId, request.PlayerActionId);
            });
            server.Handle<ProcessInstantClaimActionRecipe>(call =>
            {
                var request = call.Get<TInstantClaimActionRecipeRequest>();
                return Process<TInstantClaimActionRecipe>(call, request.RecipeId, request.PlayerActionId);
            });
            server.Handle<ProcessCreateAllianceRecipe>(call => Process<TCreateAllianceRecipe>(call, call.Get<TCreateAllianceRecipeRequest>().RecipeId, null));
            server.Handle<ProcessUpgradePlayerLevelRecipe>(call => Process<TUpgradePlayerLevelRecipe>(call, call.Get<TUpgradePlayerLevelRecipeRequest>().RecipeId, null));
            server.Handle<ProcessUnlockCharacterRecipe>(call =>
            {
                var request = call.Get<TUnlockCharacterRecipeRequest>();
                return Process<TUnlockCharacterRecipe>(call, request.RecipeId, request.CharacterId);
            });
            server.Handle<ProcessUpgradeCharacterLevelRecipe>(call =>
            {
                var request = call.Get<TUpgradeCharacterLevelRecipeRequest>();
                Process<TUpgradeCharacterLevelRecipe>(call, request.RecipeId, request.CharacterId);
                return new TUpgradeCharacterLevelRecipeResponse();
            });
            server.Handle<ProcessUpgradeCharacterQualityRecipe>(call =>
            {
                var request = call.Get<TUpgradeCharacterQualityRecipeRequest>();
                return Process<TUpgradeCharacterQualityRecipe>(call, request.RecipeId, request.CharacterId);
            });
            server.Handle<ProcessUpgradeCharacterEvolutionRecipe>(call =>
            {
                var request = call.Get<TUpgradeCharacterEvolutionRecipeRequest>();
                return Process<TUpgradeCharacterEvolutionRecipe>(call, request.RecipeId, request.CharacterId);
            });
            server.Handle<ProcessConsumePotionRecipe>(call =>
            {
                var request = call.Get<TConsumePotionRecipeRequest>();
                return Process<TConsumePotionRecipe>(call, request.RecipeId, request.CharacterId);
            });
            server.Handle<ProcessConsumePotionRecipeWithMultiplier>(call =>
            {
                var request = call.Get<TConsumePotionRecipeRequest>();
                return Process<TConsumePotionRecipe>(call, request.RecipeId, request.CharacterId);
            });
        }

        /// <summary>
        /// Processes the recipe on the target (a player item id or a game item id; null for none): the recipe must
        /// exist and apply to the target's game item; every ingredient (its amount as the kind's cost makes it) must be
        /// there before any is taken (too few is the client's "ingredient missing"); then the kind's effect, then the
        /// reward. Answers the drops and the ids of the changed player items, which go back with the answer.
        /// </summary>
        public static TProcessRecipeResponse Process<TRecipe>(Call call, string recipeId, string target) where TRecipe : class
        {
            TRecipe recipe = Models.GameItem<TRecipe>(call.Server.Content, recipeId);
            if (recipe == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no " + typeof(TRecipe).Name + " " + recipeId);
            object playerItem = Models.PlayerItem(call.Player, target);
            string itemId = playerItem != null ? Models.Get<string>(playerItem, "ItemId") : target;
            List<string> applicable = Models.Get<List<string>>(recipe, "ApplicableTo");
            if (itemId != null && applicable != null && applicable.Count > 0 && !applicable.Contains(itemId))
            {
                throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "recipe " + recipeId + " does not apply to " + itemId);
            }

            List<TRecipeIngredient> ingredients = Models.Get<List<TRecipeIngredient>>(recipe, "Ingredients") ?? new List<TRecipeIngredient>();
            // An ingredient that names no item is the pieces of the character the recipe is processed on.
            string pieces = Models.GameItems(call.Server.Content).OfType<TCharacterPiece>().Where(p => p.CharacterId == itemId).Select(Models.Id).FirstOrDefault();
            Func<Call, object, int, int> cost;
            Costs.TryGetValue(typeof(TRecipe), out cost);
            ingredients = ingredients.Select(i => new TRecipeIngredient { ItemId = i.ItemId ?? pieces, Amount = cost == null ? i.Amount : cost(call, playerItem, i.Amount) }).ToList();
            foreach (TRecipeIngredient ingredient in ingredients)
            {
                if (Models.Quantity(call.Player, ingredient.ItemId) < ingredient.Amount)
                {
                    throw new ServiceError(TECustomErrorType.CRAFT_RECIPE_INGREDIENT_MISSING, "not enough " + ingredient.ItemId + ": " + ingredient.Amount + " needed");
                }
            }

            foreach (TRecipeIngredient ingredient in ingredients) Models.Take(call, ingredient.ItemId, ingredient.Amount);
            Delegate effect;
            List<TItemDrop> drops = Effects.TryGetValue(typeof(TRecipe), out effect)
                ? ((Func<Call, TRecipe, object, List<TItemDrop>>)effect)(call, recipe, playerItem)
                : new List<TItemDrop>();
            drops.AddRange(Models.GiveReward(call, Models.Get<string>(recipe, "RewardReference")));
            return new TProcessRecipeResponse
            {
                ItemDrops = drops,
                ModifiedPlayerModelIds = call.Modified == null ? new List<string>() : Models.PlayerItems(call.Modified).Select(Models.Id).ToList()
            };
        }
    }
}
