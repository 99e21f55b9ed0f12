// Stand-in for the game's server: what the character recipes do to a player's characters (quality, level, evolution,
// experience from potions, unlock), and the reverse lookup of where the game's items can be had.
using System;
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Service.ReverseLookup;
using Pepe.Client.Services.Transport.Data.Game.Config.Character;
using Pepe.Client.Services.Transport.Data.Game.Item;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2.Stage;
using Pepe.Client.Services.Transport.Data.Game.Item.Character;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Potion;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.Currency;
using Pepe.Client.Services.Transport.Data.Game.Item.Gacha;
using Pepe.Client.Services.Transport.Data.Game.Item.Generic;
using Pepe.Client.Services.Transport.Data.Game.Item.LevelCurve.Rewarded;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Character;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Consumable.Potion;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward;
using Pepe.Client.Services.Transport.Data.Player.Item.Character;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Recipe.Consumable.Potion;
using Pepe.Client.Services.Transport.ReverseLookup;

namespace GameServer
{
    public static class Characters
    {
        public static void Register(Server server)
        {
            Content content = server.Content;

            // The recipes name the character by its game item id; the recipe processor has taken their ingredients.
            Recipes.Effect<TUpgradeCharacterQualityRecipe>((call, recipe, target) => Character(call, target).Quality = recipe.TargetQuality);
            // The level up that the client asks for once a character's experience reaches its level's need: the levels
            // that the experience covers, each spending its need, up to the level cap.
            Recipes.Effect<TUpgradeCharacterLevelRecipe>((call, recipe, target) =>
            {
                TPlayerCharacter character = Character(call, target);
                var curve = Models.GameItem<TRewardedLevelCurve>(content, Models.GameItem<TCharacter>(content, character.ItemId).ExperienceReference);
                int level = character.Level;
                while (character.Level < LevelCap(call) && character.CurrentLevelExperience >= curve.RewardedLevelCurveEntries[(short)character.Level].Value)
                {
                    character.CurrentLevelExperience -= curve.RewardedLevelCurveEntries[(short)character.Level].Value;
                    character.Level++;
                }

                if (character.Level == level) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, character.ItemId + "'s level " + level + " is not complete");
            });
            Recipes.Effect<TUnlockCharacterRecipe>((call, recipe, target) =>
            {
                var character = (TPlayerCharacter)Models.Give(call, Models.Get<string>(call.Body, "CharacterId"), 1);
                character.Quality = Math.Max(character.Quality, recipe.TargetQuality);
            });

            // Evolution: the ingredients of the next evolution level, each generic item paid in the item it stands for
            // with this character (its override for the character, else its default).
            Recipes.Effect<TUpgradeCharacterEvolutionRecipe>((call, recipe, target) =>
            {
                TPlayerCharacter character = Character(call, target);
                List<TEvolutionIngredient> ingredients;
                if (!recipe.EvolutionIngredientMap.TryGetValue(character.Evolution + 1, out ingredients))
                {
                    throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, character.ItemId + " has no evolution after " + character.Evolution);
                }

                Pay(call, ingredients.Select(i =>
                {
                    TGenericItem generic = Models.GameItem<TGenericItem>(content, i.GenericItemReference);
                    TGenericItemOverride special = generic.GenericItemOverrideList.FirstOrDefault(o => o.ApplicableToReferences.Contains(character.ItemId));
                    return new KeyValuePair<string, int>(special != null ? special.OverrideItemReference : generic.DefaultItemReference, i.GenericItemAmount);
                }));
                character.Evolution++;
            });

            // Potions: each potion drunk its number of times gives its experience points (the level recipe then raises the
            // level); each point costs soft currency at the recipe's multiplier of the level it lands in along the
            // character's experience curve, up to the level cap.
            Recipes.Effect<TConsumePotionRecipe>((call, recipe, target) =>
            {
                TPlayerCharacter character = Character(call, target);
                Dictionary<string, short> potions = call.Get<TConsumePotionRecipeRequest>().PotionIdsAndCycles ?? new Dictionary<string, short>();
                int experience = potions.Sum(p => Models.GameItem<TPotion>(content, p.Key).ExperiencePoints * p.Value);
                var curve = Models.GameItem<TRewardedLevelCurve>(content, Models.GameItem<TCharacter>(content, character.ItemId).ExperienceReference);
                int cap = LevelCap(call);
                int cost = 0;
                int left = experience;
                for (int level = character.Level, had = character.CurrentLevelExperience; level < cap && left >= 0; level++, had = 0)
                {
                    int needed = curve.RewardedLevelCurveEntries[(short)level].Value - had;
                    cost += (int)(Math.Min(left, needed) * Math.Ceiling(Multiplier(recipe, level) * 100000) / 100000);
                    left -= needed;
                }

                var costs = potions.Select(p => new KeyValuePair<string, int>(p.Key, p.Value)).ToList();
                costs.Add(new KeyValuePair<string, int>(Models.GameItems(content).OfType<TCurrency>().First(c => c.CurrencyBehaviour == TECurrencyBehaviour.SOFT_CURRENCY).Id, cost));
                Pay(call, costs);
                character.TotalExperience += experience;
                character.CurrentLevelExperience += experience;
            });

            // Where the requested items can be had: each stage, wheel and product of the game items whose rewards (or
            // purchased items) hold any of them, with the ones it gives.
            server.Handle<GetReverseLookupTargets>(call =>
            {
                List<string> requested = call.Get<TGetReverseLookupTargetsRequest>().RequestedModels ?? new List<string>();
                var results = new List<TReverseLookupResult>();
                foreach (object source in Models.GameItems(content).Where(i => i is TStage || i is TGacha || i.GetType().Name.EndsWith("Product", StringComparison.Ordinal)))
                {
                    var gives = new HashSet<string>(Models.Get<List<TQuantifiedGameItemReference>>(source, "PurchasedItems")?.Select(i => i.ItemIdentifier) ?? new string[0]);
                    foreach (var reference in source.GetType().GetProperties().Where(p => p.Name.EndsWith("RewardReference", StringComparison.Ordinal) && p.PropertyType == typeof(string)))
                    {
                        TReward reward = Models.GameItem<TReward>(content, (string)reference.GetValue(source));
                        if (reward != null) gives.UnionWith(reward.GuaranteedItems.Concat(reward.PossibleItems).Select(d => d.ItemId));
                    }

                    List<string> related = requested.Where(gives.Contains).ToList();
                    if (related.Count == 0) continue;
                    results.Add(new TReverseLookupResult
                    {
                        RelatedModels = related,
                        ReverseLookupTarget = new TReverseLookupTarget { Id = Models.Id(source), LocalizedTitle = Models.Get<string>(source, "Name"), DeepLink = "", IconUrl = "" }
                    });
                }

                return new TReverseLookupSearchResponse { Results = results };
            });
        }

        /// <summary>The call's player's character that the recipe is processed on (named by its game item id), sent back changed.</summary>
        private static TPlayerCharacter Character(Call call, object target)
        {
            string itemId = Models.Get<string>(call.Body, "CharacterId");
            var character = (target ?? Models.PlayerItemOf(call.Player, itemId)) as TPlayerCharacter;
            if (character == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no character " + itemId);
            call.Changed(character);
            return character;
        }

        /// <summary>The highest level of a character: the characters' level cap, or the player's level where higher.</summary>
        private static int LevelCap(Call call)
        {
            var progression = call.Player.Models.PlayerAccountProgressionListResponse;
            return Math.Max(Models.GameItems(call.Server.Content).OfType<TCharacterConfig>().First().LevelCap,
                            progression != null && progression.PlayerAccountProgressionList.Count > 0 ? progression.PlayerAccountProgressionList[0].Level : 1);
        }

        /// <summary>Takes every amount of its item from the call's player, once the player is seen to hold all of them.</summary>
        private static void Pay(Call call, IEnumerable<KeyValuePair<string, int>> costs)
        {
            List<KeyValuePair<string, int>> all = costs.ToList();
            KeyValuePair<string, int> missing = all.FirstOrDefault(c => Models.Quantity(call.Player, c.Key) < c.Value);
            if (missing.Key != null) throw new ServiceError(TECustomErrorType.CRAFT_RECIPE_INGREDIENT_MISSING, "not enough " + missing.Key + ": " + missing.Value + " needed");
            foreach (KeyValuePair<string, int> cost in all) Models.Take(call, cost.Key, cost.Value);
        }

        /// <summary>The potion recipe's cost multiplier at the level (its decimal ones first), 1 where none is set.</summary>
        private static double Multiplier(TConsumePotionRecipe recipe, int level)
        {
            if (recipe.FloatIngredientMultiplier.Count > 0)
            {
                var exact = recipe.FloatIngredientMultiplier.LastOrDefault(m => m.LevelRange.MinLevel <= level && level <= m.LevelRange.MaxLevel);
                return exact != null ? exact.MultiplierWithDecimalPrecision : 1;
            }

            var multiplier = recipe.IngredientMultipliers.LastOrDefault(m => m.LevelRange.MinLevel <= level && level <= m.LevelRange.MaxLevel);
            return multiplier != null ? multiplier.Multiplier : 1;
        }
    }
}
