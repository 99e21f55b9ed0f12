// Stand-in for the game's server: the city (houses bought, moved and upgraded), the player's level, and the tasks the characters work in their houses.
using System;
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Service.House;
using Pepe.Client.Services.Service.Mission.Action;
using Pepe.Client.Services.Transport.Data.Game.Config.Account.Progression;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Experience.Account;
using Pepe.Client.Services.Transport.Data.Game.Item.LevelCurve.Rewarded;
using Pepe.Client.Services.Transport.Data.Game.Item.Mission.Action;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Mission.Action;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Placeable.Building;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Player;
using Pepe.Client.Services.Transport.Data.Player.Config.Account.Progression;
using Pepe.Client.Services.Transport.Data.Player.Item.Character;
using Pepe.Client.Services.Transport.Data.Player.Item.Mission.Action;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.House;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Mission.V1.Action;
using Pepe.Client.Services.Transport.Recipe.Placeable.Building;

namespace GameServer
{
    /// <summary>
    /// A building bought is the player's at the position the request names, at level 1; an upgrade takes it from the
    /// recipe's starting level to its target level. Account experience given adds to the player's account
    /// progression, and the level-up recipe spends the level's need of it for the next level. A character works the
    /// actions that name it among their workers: a started action is the player's (one at a time per action, its id
    /// the action's) until it is claimed, once its time is over, or claimed at once for the instant recipe's cost, scaled to
    /// the share of its time left.
    /// </summary>
    public static class City
    {
        public static void Register(Server server)
        {
            server.Handle<AcquireHouse>(call =>
            {
                var request = call.Get<TAcquireBuildingRecipeRequest>();
                return Recipes.Process<TAcquireBuildingRecipe>(call, request.RecipeId, request.BuildingId);
            });
            Recipes.Effect<TAcquireBuildingRecipe>((call, recipe, target) =>
            {
                var request = call.Get<TAcquireBuildingRecipeRequest>();
                object building = Models.Give(call, request.BuildingId, 1);
                Models.Set(building, "Level", 1);
                var house = building as TPlayerHouse;
                if (house == null) return;
                house.CoordX = request.X;
                house.CoordZ = request.Z;
                // Placed where the client names, as a new player's house is (a house without client data is one not placed yet).
                house.ClientData = "placed";
            });
            server.Handle<UpdatePlayerHousePosition>(call =>
            {
                var request = call.Get<TUpdatePlayerHousePositionRequest>();
                var house = Models.PlayerItem(call.Player, request.HouseId) as TPlayerHouse;
                if (house == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no house " + request.HouseId);
                house.CoordX = request.CoordX;
                house.CoordZ = request.CoordZ;
                call.Changed(house);
                return null;
            });
            Recipes.Effect<TUpgradeBuildingRecipe>((call, recipe, building) =>
            {
                if (building == null || Models.Get<int>(building, "Level") != recipe.StartingLevel)
                {
                    throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "recipe " + recipe.Id + " upgrades a building of level " + recipe.StartingLevel);
                }

                Models.Set(building, "Level", (int)recipe.TargetLevel);
                call.Changed(building);
            });

            Models.Givers[typeof(TAccountExperience)] = (call, experience, amount) =>
            {
                TPlayerAccountProgression progression = Progression(call.Player);
                progression.CurrentLevelExperience += amount;
                progression.TotalExperience += amount;
                call.Changed(progression);
                return progression;
            };
            Recipes.Effect<TUpgradePlayerLevelRecipe>((call, recipe, target) =>
            {
                TPlayerAccountProgression progression = Progression(call.Player);
                var config = Models.GameItem<TAccountProgression>(call.Server.Content, progression.ItemId);
                var levels = Models.GameItem<TRewardedLevelCurve>(call.Server.Content, config == null ? null : config.RewardedLevelCurveReference);
                TRewardedLevelCurveEntry need;
                if (levels == null || progression.Level >= levels.MaxLevel || !levels.RewardedLevelCurveEntries.TryGetValue((short)progression.Level, out need) ||
                    progression.CurrentLevelExperience < need.Value)
                {
                    throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "level " + progression.Level + " is not complete");
                }

                progression.Level++;
                progression.CurrentLevelExperience -= need.Value;
                call.Changed(progression);
                // The reward of the level completed (the client reads the curve's entry n as the reward of level n + 1).
                return Models.GiveReward(call, need.RewardReference);
            });

            server.Handle<ListDrawnActions>(call =>
            {
                TPlayerCharacter character = Character(call.Player, call.Get<TListDrawnActionsRequest>().PlayerCharacterId);
                return new TListDrawnActionsResponse { ActionList = Actions(call.Server.Content).Where(a => a.WorkerIdList.Contains(character.ItemId)).ToList() };
            });
            server.Handle<StartAction>(call =>
            {
                var request = call.Get<TStartActionRequest>();
                TPlayerCharacter character = Character(call.Player, request.PlayerCharacterId);
                TAction action = Actions(call.Server.Content).FirstOrDefault(a => a.Id == request.ActionId && a.WorkerIdList.Contains(character.ItemId));
                if (action == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, character.ItemId + " does not work " + request.ActionId);
                var started = (List<TPlayerAction>)Models.List(call.Player.Models, typeof(TPlayerAction), true);
                if (started.Any(a => a.PlayerCharacterId == character.ItemId))
                {
                    throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, character.ItemId + " is busy");
                }

                long now = call.Server.State.Now();
                var playerAction = new TPlayerAction
                {
                    Id = action.Id, ItemId = action.Id, PlayerCharacterId = character.ItemId, Quantity = 1, StartMillis = now, CompleteMillis = now + action.Duration
                };
                started.Add(playerAction);
                call.Changed(playerAction);
                return null;
            });
            Recipes.Effect<TClaimActionRecipe>((call, recipe, playerAction) => Claim(call, playerAction, true));
            Recipes.Effect<TInstantClaimActionRecipe>((call, recipe, playerAction) => Claim(call, playerAction, false));
            // A task finished now costs the share of its time that is left, rounded up, as the task screen prices it
            // (PlayerAction.SpeedUpGem): 10 gems with 1.8 of 2 seconds left take 9.
            Recipes.Cost<TInstantClaimActionRecipe>((call, playerAction, amount) =>
            {
                var action = playerAction as TPlayerAction;
                long duration = action == null ? 0 : action.CompleteMillis - action.StartMillis;
                if (duration <= 0) return action == null ? amount : 0;
                return (int)Math.Ceiling(amount * (double)Math.Max(action.CompleteMillis - call.Server.State.Now(), 0) / duration);
            });
        }

        /// <summary>Ends the player's action (its reward is the claim recipe's); a normal claim only once its time is over.</summary>
        private static void Claim(Call call, object playerAction, bool whenComplete)
        {
            var action = playerAction as TPlayerAction;
            if (action == null || whenComplete && action.CompleteMillis > call.Server.State.Now())
            {
                throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no claimable action " + (action == null ? "" : action.Id));
            }

            call.Remove(action);
        }

        private static IEnumerable<TAction> Actions(Content content)
        {
            return Models.GameItems(content).OfType<TAction>();
        }

        /// <summary>The player's character, named by its player item id or its game item id.</summary>
        private static TPlayerCharacter Character(Account player, string id)
        {
            var characters = (List<TPlayerCharacter>)Models.List(player.Models, typeof(TPlayerCharacter), true);
            TPlayerCharacter character = characters.FirstOrDefault(c => c.Id == id || c.ItemId == id);
            if (character == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no character " + id);
            return character;
        }

        private static TPlayerAccountProgression Progression(Account player)
        {
            var progressions = (List<TPlayerAccountProgression>)Models.List(player.Models, typeof(TPlayerAccountProgression), true);
            if (progressions.Count == 0) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no account progression");
            return progressions[0];
        }
    }
}
