// Stand-in for the game's server: the prize wheels (gachas): a spin of a wheel, and what a reward can give as the info popups read it.
using System;
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Service.InfoButton;
using Pepe.Client.Services.Service.Recipe.Gacha;
using Pepe.Client.Services.Transport.Data.Game.Item.Gacha;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Gacha;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.InfoButton;
using Pepe.Client.Services.Transport.InfoButton.Hash;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Gacha;

namespace GameServer
{
    /// <summary>
    /// A wheel (TGacha) has wedges, and its reward names one possible item per wedge, in the wedges' order: a spin
    /// draws one wedge, all alike, and gives its item.
    /// </summary>
    public static class Gacha
    {
        private static readonly Random Random = new Random();

        public static void Register(Server server)
        {
            // A spin: the open recipe must apply to the wheel and its ingredients (the ticket) are taken, as any recipe's;
            // then the wheel's wedge is drawn and its item given, first among the drops.
            server.Handle<ProcessOpenGachaRecipe>(call =>
            {
                var request = call.Get<TOpenGachaRecipeRequest>();
                TGacha gacha = Models.GameItem<TGacha>(call.Server.Content, request.GachaId);
                if (gacha == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no gacha " + request.GachaId);
                TProcessRecipeResponse processed = Recipes.Process<TOpenGachaRecipe>(call, request.RecipeId, gacha.Id);
                TReward reward = Models.GameItem<TReward>(call.Server.Content, gacha.RewardReference);
                if (reward == null || reward.PossibleItems.Count == 0) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "gacha " + gacha.Id + " has no wedges to draw");
                int wedge = Random.Next(reward.PossibleItems.Count);
                TRewardDrop drop = reward.PossibleItems[wedge];
                int amount = Random.Next(drop.MinAmount, Math.Max(drop.MinAmount, drop.MaxAmount) + 1);
                Models.Give(call, drop.ItemId, amount);
                var drops = new List<TItemDrop> { new TItemDrop { ItemId = drop.ItemId, Amount = amount, IsSpecial = drop.IsSpecial } };
                drops.AddRange(processed.ItemDrops);
                // The player items (and shared crates) that the spin changed, by id, where the client looks for the crate it dropped.
                List<string> changed = new object[] { call.Modified, call.ModifiedShared }.Where(m => m != null).SelectMany(Models.PlayerItems).Select(Models.Id).ToList();
                return new TOpenGachaRecipeResponse { ItemDrops = drops, WedgeIndex = wedge, ModifiedPlayerItemIds = changed };
            });

            // What a wheel's reward can give: the items of its jackpot wedges apart from the others.
            server.Handle<GetGachaRewardInfo>(call =>
            {
                string rewardId = call.Get<TGetRewardInfoRequest>().RewardIdentifier;
                TGacha gacha = Models.GameItems(call.Server.Content).OfType<TGacha>().FirstOrDefault(g => g.RewardReference == rewardId);
                Func<int, bool> jackpot = i => gacha != null && i < gacha.GachaWedges.Count && gacha.GachaWedges[i].Type == TEGachaWedgeType.Jackpot;
                return new TGetRewardInfoResponse { Info = RewardInfo(call.Server.Content, rewardId, jackpot, new List<TRewardItem>()) };
            });
        }

        /// <summary>
        /// The reward's info: the given items (always given) and its guaranteed items, then its possible items, each
        /// as likely as the others, the jackpot ones (by their index) apart. An unknown reward is the client's error.
        /// </summary>
        public static TRewardInfo RewardInfo(Content content, string rewardId, Func<int, bool> jackpot, List<TRewardItem> given)
        {
            TReward reward = Models.GameItem<TReward>(content, rewardId);
            if (reward == null && given.Count == 0) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no reward " + rewardId);
            var info = new TRewardInfo { RewardId = rewardId, Guaranteed = given, Possible = new List<TRewardItem>(), Jackpot = new List<TRewardItem>() };
            if (reward == null) return info;
            info.Guaranteed.AddRange(reward.GuaranteedItems.Select(Item));
            for (int i = 0; i < reward.PossibleItems.Count; i++) (jackpot(i) ? info.Jackpot : info.Possible).Add(Item(reward.PossibleItems[i]));
            return info;
        }

        private static TRewardItem Item(TRewardDrop drop)
        {
            return new TRewardItem { GameItemId = drop.ItemId, Min = drop.MinAmount, Max = Math.Max(drop.MinAmount, drop.MaxAmount), Special = drop.IsSpecial, Weight = 1 };
        }
    }
}
