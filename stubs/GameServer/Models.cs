// Stand-in for the game's server: the lookups of the game items and of a player's models, and the changes to a
// player's items that a call makes (given, taken), which go back in the call's answer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Data.Player.Item.Character;
using Pepe.Client.Services.Transport.Model;
using Pepe.Client.Services.Transport.PlayerModel;

namespace GameServer
{
    /// <summary>
    /// The game items (a <see cref="TListModelsResponse"/>: one XListResponse of X structs per kind) and a player's
    /// models (a <see cref="TListPlayerModelsResponse"/>: one PlayerXListResponse of TPlayerX structs per kind), read
    /// through their list fields: a game item of kind X is held by the player as a TPlayerX whose ItemId is its id.
    /// </summary>
    public static class Models
    {
        private static readonly Random Random = new Random();

        /// <summary>How a game item of a kind that no player list holds is given (its amount added where the area keeps it), by its struct.</summary>
        public static readonly Dictionary<Type, Func<Call, object, int, object>> Givers = new Dictionary<Type, Func<Call, object, int, object>>();

        /// <summary>Every game item of the data, of every kind.</summary>
        public static IEnumerable<object> GameItems(Content content)
        {
            return Items(content.GameItems);
        }

        /// <summary>The game item with the id, of any kind; null when there is none.</summary>
        public static object GameItem(Content content, string id)
        {
            return id == null ? null : GameItems(content).FirstOrDefault(i => Id(i) == id);
        }

        /// <summary>The game item of the type with the id; null when there is none.</summary>
        public static T GameItem<T>(Content content, string id) where T : class
        {
            return GameItems(content).OfType<T>().FirstOrDefault(i => Id(i) == id);
        }

        /// <summary>Every player item of the models (or shared models), of every kind.</summary>
        public static IEnumerable<object> PlayerItems(object models)
        {
            return Items(models);
        }

        /// <summary>The player's item with the player item id; null when there is none.</summary>
        public static object PlayerItem(Account player, string playerItemId)
        {
            return playerItemId == null ? null : PlayerItems(player.Models).FirstOrDefault(i => Id(i) == playerItemId);
        }

        /// <summary>The player's first item of the game item; null when the player has none.</summary>
        public static object PlayerItemOf(Account player, string itemId)
        {
            return itemId == null ? null : PlayerItems(player.Models).FirstOrDefault(i => Get<string>(i, "ItemId") == itemId);
        }

        /// <summary>How many of the game item the player holds.</summary>
        public static int Quantity(Account player, string itemId)
        {
            return PlayerItems(player.Models).Where(i => Get<string>(i, "ItemId") == itemId).Sum(i => Get<int>(i, "Quantity"));
        }

        /// <summary>Takes the amount of the game item from the call's player; too few is the client's "ingredient missing".</summary>
        public static void Take(Call call, string itemId, int amount)
        {
            if (amount <= 0) return;
            if (Quantity(call.Player, itemId) < amount)
            {
                throw new ServiceError(TECustomErrorType.CRAFT_RECIPE_INGREDIENT_MISSING, "not enough " + itemId + ": " + amount + " needed");
            }

            foreach (object item in PlayerItems(call.Player.Models).Where(i => Get<string>(i, "ItemId") == itemId).ToList())
            {
                int quantity = Get<int>(item, "Quantity");
                int taken = Math.Min(quantity, amount);
                Set(item, "Quantity", quantity - taken);
                amount -= taken;
                call.Changed(item);
                if (amount == 0) break;
            }
        }

        /// <summary>
        /// Gives the amount of the game item to the call's player: a house or a crate is a new player item per unit;
        /// any other kind is one player item per game item, whose quantity grows. Returns the last item changed.
        /// </summary>
        public static object Give(Call call, string itemId, int amount)
        {
            object gameItem = GameItem(call.Server.Content, itemId);
            Func<Call, object, int, object> giver;
            if (gameItem != null && Givers.TryGetValue(gameItem.GetType(), out giver)) return giver(call, gameItem, amount);
            Type kind = PlayerKind(call.Server.Content, itemId);
            if (kind == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no game item " + itemId);
            bool each = kind.GetProperty("CoordX") != null || kind.GetProperty("CrateState") != null;
            object item = each ? null : PlayerItems(call.Player.Models).FirstOrDefault(i => i.GetType() == kind && Get<string>(i, "ItemId") == itemId);
            for (int unit = 0; unit < (each ? amount : 1); unit++)
            {
                if (each || item == null)
                {
                    item = Add(call.Player, kind, itemId);
                }

                Set(item, "Quantity", Get<int>(item, "Quantity") + (each ? 1 : amount));
                call.Changed(item);
            }

            return item;
        }

        /// <summary>
        /// Draws the reward (<see cref="Draw"/>), gives it to the call's player and returns its drops; the points that the
        /// reward is worth in the events running now (event leaderboards, alliance crate events) go to the player.
        /// </summary>
        public static List<TItemDrop> GiveReward(Call call, string rewardId)
        {
            List<TItemDrop> drops = Draw(call.Server.Content, rewardId);
            foreach (TItemDrop drop in drops) Give(call, drop.ItemId, drop.Amount);
            if (string.IsNullOrEmpty(rewardId)) return drops;
            Leaderboards.Scored(call, rewardId);
            Alliance.CrateEvents(call, rewardId);
            return drops;
        }

        /// <summary>
        /// The drops of the reward: all of its guaranteed items, and one of its possible items, each amount between
        /// its minimum and maximum; none for a null reference.
        /// </summary>
        public static List<TItemDrop> Draw(Content content, string rewardId)
        {
            var drops = new List<TItemDrop>();
            if (string.IsNullOrEmpty(rewardId)) return drops;
            TReward reward = GameItem<TReward>(content, rewardId);
            if (reward == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no reward " + rewardId);
            var dropped = new List<TRewardDrop>(reward.GuaranteedItems ?? new List<TRewardDrop>());
            if (reward.PossibleItems != null && reward.PossibleItems.Count > 0) dropped.Add(reward.PossibleItems[Random.Next(reward.PossibleItems.Count)]);
            foreach (TRewardDrop drop in dropped)
            {
                int amount = Random.Next(drop.MinAmount, Math.Max(drop.MinAmount, drop.MaxAmount) + 1);
                if (amount <= 0) continue;
                drops.Add(new TItemDrop { ItemId = drop.ItemId, Amount = amount, IsSpecial = drop.IsSpecial });
            }

            return drops;
        }

        /// <summary>A new player item of the kind for the game item (none of it yet), in the player's models.</summary>
        public static object Add(Account player, Type kind, string itemId)
        {
            object item = Activator.CreateInstance(kind);
            Set(item, "Id", kind.Name.Substring(1).ToLowerInvariant() + "_" + Guid.NewGuid().ToString("N").Substring(0, 12));
            Set(item, "ItemId", itemId);
            // A character, which the player has one of, is known by its game item id (the task screens and the task system
            // name it so in an action's PlayerCharacterId); it starts at the first level, quality and evolution.
            if (item is TPlayerCharacter character)
            {
                character.Id = itemId;
                character.Level = character.Quality = character.Evolution = 1;
            }
            List(player.Models, kind, true).Add(item);
            return item;
        }

        /// <summary>The player struct (TPlayerX) that holds the game item, by the list its kind is in; null when no game item has the id.</summary>
        public static Type PlayerKind(Content content, string itemId)
        {
            foreach (PropertyInfo response in typeof(TListModelsResponse).GetProperties())
            {
                IList list = ListOf(response.GetValue(content.GameItems));
                if (list == null || !list.Cast<object>().Any(i => Id(i) == itemId)) continue;
                string kind = "PlayerX".Replace("X", response.Name.Substring(0, response.Name.Length - "ListResponse".Length));
                PropertyInfo player = typeof(TListPlayerModelsResponse).GetProperty(kind + "ListResponse");
                return player == null ? null : ListType(player.PropertyType).GetGenericArguments()[0];
            }

            return null;
        }

        /// <summary>
        /// The list of the models (a player's, or the shared ones) that holds items of the kind; made (empty) when
        /// asked to and missing.
        /// </summary>
        public static IList List(object models, Type kind, bool make)
        {
            foreach (PropertyInfo response in models.GetType().GetProperties())
            {
                PropertyInfo listProperty = ListProperty(response.PropertyType);
                if (listProperty == null || listProperty.PropertyType.GetGenericArguments()[0] != kind) continue;
                object value = response.GetValue(models);
                if (value == null && !make) return null;
                if (value == null)
                {
                    value = Activator.CreateInstance(response.PropertyType);
                    response.SetValue(models, value);
                }

                if (listProperty.GetValue(value) == null && make) listProperty.SetValue(value, Activator.CreateInstance(listProperty.PropertyType));
                return (IList)listProperty.GetValue(value);
            }

            throw new ArgumentException("no list of " + kind.Name + " in " + models.GetType().Name);
        }

        /// <summary>Whether items of the kind are shared models (crates that another player may contest), kept apart from the player's own.</summary>
        public static bool IsShared(Type kind)
        {
            return typeof(TListSharedModelsResponse).GetProperties().Any(p => ListProperty(p.PropertyType) != null && ListType(p.PropertyType).GetGenericArguments()[0] == kind);
        }

        public static string Id(object item)
        {
            return Get<string>(item, "Id");
        }

        public static T Get<T>(object item, string field)
        {
            PropertyInfo property = item.GetType().GetProperty(field);
            return property != null && property.PropertyType == typeof(T) ? (T)property.GetValue(item) : default(T);
        }

        public static void Set(object item, string field, object value)
        {
            item.GetType().GetProperty(field).SetValue(item, value);
        }

        private static IEnumerable<object> Items(object responses)
        {
            foreach (PropertyInfo response in responses.GetType().GetProperties())
            {
                IList list = ListOf(response.GetValue(responses));
                if (list == null) continue;
                foreach (object item in list) yield return item;
            }
        }

        /// <summary>The one list of a XListResponse struct; null for anything else.</summary>
        private static IList ListOf(object response)
        {
            PropertyInfo property = response == null ? null : ListProperty(response.GetType());
            return property == null ? null : (IList)property.GetValue(response);
        }

        private static PropertyInfo ListProperty(Type response)
        {
            if (!response.Name.EndsWith("Response", StringComparison.Ordinal)) return null;
            return response.GetProperties().FirstOrDefault(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(List<>) &&
                                                               p.PropertyType.GetGenericArguments()[0].GetProperty("Id") != null);
        }

        private static Type ListType(Type response)
        {
            return ListProperty(response).PropertyType;
        }
    }
}
