// Stand-in for the game's server: the bank and its crates (the account's shared crates, their delivery, assigning
// one to a bank with its defenders, opening it when ready or for gems, discarding it, what its reward holds) and
// the solo star crate, whose round counts the stars of the battles won.
using System;
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Service.Crate;
using Pepe.Client.Services.Service.InfoButton;
using Pepe.Client.Services.Service.Recipe.Crate;
using Pepe.Client.Services.Service.SoloCrate;
using Pepe.Client.Services.Transport.Data.Game.Item.Crate;
using Pepe.Client.Services.Transport.Data.Game.Item.Recipe.Recipes.Crate;
using Pepe.Client.Services.Transport.Data.Player.Item.Character;
using Pepe.Client.Services.Transport.Data.Player.Item.Crate;
using Pepe.Client.Services.Transport.Data.Player.Item.Delivery;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.Bank;
using Pepe.Client.Services.Transport.Data.Shared.Item.Crate;
using Pepe.Client.Services.Transport.InfoButton;
using Pepe.Client.Services.Transport.InfoButton.Hash;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Crate;
using Pepe.Client.Services.Transport.SoloCrate;
using Pepe.Client.Services.Transport.error;

namespace GameServer
{
    /// <summary>
    /// A crate is a shared model (a TSharedCrate of the account's <see cref="Account.SharedModels"/>): its owner is the
    /// player who got it, and another player may contest it once it sits in a bank. A new crate is unassigned; the
    /// player's delivery slots each hold one until it goes to a bank. Assigned to a bank (one crate per bank), with
    /// the defenders that guard it, its timer starts: it opens for free once ready, or at once for the instant-open
    /// recipe's gems; opened, it gives its own reward (and its recipe's) and leaves the bank.
    /// </summary>
    public static class Bank
    {
        /// <summary>How long a delivery slot waits for its next crate once its crate has left it.</summary>
        private const long DeliveryPeriodMillis = 4 * 60 * 60 * 1000L;

        private static readonly Random Random = new Random();

        /// <summary>The solo star crate (data/solo-crate.json): its tiers, and how long a round lasts before its stars and claims reset.</summary>
        public sealed class SoloCrateConfig
        {
            public long ResetPeriodMillis;
            public List<TSoloCrateTier> Tiers;
        }

        private static SoloCrateConfig _soloCrate;

        public static void Register(Server server)
        {
            _soloCrate = server.Content.Read<SoloCrateConfig>("solo-crate.json");
            // A crate given (a reward's, a delivery's) is a new shared crate of the player's.
            Models.Givers[typeof(TCrate)] = (call, crate, amount) => GiveCrates(call, ((TCrate)crate).Id, amount);

            // The crates the account holds or contests (its own, and those shared with it).
            server.Handle<ListSharedCrates>(call => new TListSharedCrateResponse { SharedCrateList = Crates(call.Player) });

            // Each delivery slot that is empty and whose time has come gets a new crate of the player's level that a
            // recipe opens (an alliance crate event's crate is claimed, not delivered).
            server.Handle<HandleCrateDelivery>(call =>
            {
                long now = call.Server.State.Now();
                int level = Handlers.Level(call.Player);
                List<string> openable = Models.GameItems(call.Server.Content).OfType<TOpenCrateRecipe>().SelectMany(r => r.ApplicableTo).ToList();
                List<TCrate> crates = Models.GameItems(call.Server.Content).OfType<TCrate>().Where(c => c.RequiredPlayerLevel <= level && openable.Contains(c.Id)).ToList();
                foreach (TPlayerDeliverySlot slot in (List<TPlayerDeliverySlot>)Models.List(call.Player.Models, typeof(TPlayerDeliverySlot), true))
                {
                    if (!string.IsNullOrEmpty(slot.StoredCrate) || slot.NextDeliveryTime > now || crates.Count == 0) continue;
                    slot.StoredCrate = ((TSharedCrate)GiveCrates(call, crates[Random.Next(crates.Count)].Id, 1)).Id;
                    call.Changed(slot);
                }

                return new THandleDeliveriesResponse();
            });

            server.Handle<AssignSharedCrate>(call =>
            {
                Assign(call, call.Get<TAssignSharedCrateToPlayerBankRequest>());
                return null;
            });
            server.Handle<DiscardSharedCrate>(call =>
            {
                Free(call, OwnCrate(call.Player, call.Get<TDiscardSharedCrateRequest>().SharedCrateId));
                return new TDiscardSharedCrateResponse();
            });
            server.Handle<ProcessOpenCrateRecipe>(call =>
            {
                var request = call.Get<TOpenCrateRecipeRequest>();
                return Open<TOpenCrateRecipe>(call, request.RecipeId, request.PlayerCrateId ?? request.SharedCrateId, true);
            });
            server.Handle<ProcessInstantOpenCrateRecipe>(call =>
            {
                var request = call.Get<TInstantOpenCrateRecipeRequest>();
                return Open<TInstantOpenCrateRecipe>(call, request.RecipeId, request.PlayerCrateId ?? request.SharedCrateId, false);
            });

            // What a reward holds (a crate's, a solo crate tier's), for their info popups.
            server.Handle<GetRewardInfo>(call => new TGetRewardInfoResponse
            {
                Info = Gacha.RewardInfo(call.Server.Content, call.Get<TGetRewardInfoRequest>().RewardIdentifier, wedge => false, new List<TRewardItem>())
            });

            server.Handle<GetSoloCrateInfo>(call => new TGetSoloCrateStatusResponse
            {
                AvailableTiers = _soloCrate.Tiers,
                PlayerSoloCrateStatus = SoloCrateStatus(call.Server.State, call.Player)
            });
        }

        /// <summary>The account's shared crates.</summary>
        public static List<TSharedCrate> Crates(Account player)
        {
            return (List<TSharedCrate>)Models.List(player.SharedModels, typeof(TSharedCrate), true);
        }

        /// <summary>A new crate of the game item for the call's player, for each unit: the player's own, in no bank yet. Returns the last one.</summary>
        public static object GiveCrates(Call call, string crateId, int amount)
        {
            TSharedCrate crate = null;
            for (int unit = 0; unit < amount; unit++)
            {
                crate = new TSharedCrate
                {
                    Id = "sc_" + Guid.NewGuid().ToString("N").Substring(0, 12),
                    ItemId = crateId,
                    CrateState = TECrateState.UNASSIGNED,
                    ContestState = TECrateContestState.NOT_CONTESTED,
                    OwnerId = call.Player.Owner
                };
                Crates(call.Player).Add(crate);
                call.Changed(crate);
            }

            return crate;
        }

        /// <summary>
        /// The player's solo star crate round: a new one (no stars, no tier claimed, from the player's level) when
        /// the player has none or its end has passed.
        /// </summary>
        public static TPlayerSoloCrateStatus SoloCrateStatus(State state, Account player)
        {
            long now = state.Now();
            TPlayerSoloCrateStatus round = player.SoloCrate;
            if (round == null || round.NextReset <= now)
            {
                long period = Math.Max(1, _soloCrate.ResetPeriodMillis);
                long end = round == null ? now + period : round.NextReset + ((now - round.NextReset) / period + 1) * period;
                player.SoloCrate = round = new TPlayerSoloCrateStatus { ClaimedTiers = new List<string>(), NextReset = end, StartingLevel = Handlers.Level(player) };
            }

            return round;
        }

        /// <summary>A won battle's stars (one to three) counted into the player's solo star crate round; returns them.</summary>
        public static int CountStars(Call call, int starCount)
        {
            int stars = Math.Max(1, Math.Min(3, starCount));
            SoloCrateStatus(call.Server.State, call.Player).CurrentStars += stars;
            return stars;
        }

        /// <summary>The player's own crate with the id; none is the client's "crate not available".</summary>
        private static TSharedCrate OwnCrate(Account player, string crateId)
        {
            TSharedCrate crate = Crates(player).Find(c => c.Id == crateId && c.OwnerId == player.Owner);
            if (crate == null) throw new ServiceError(TECustomErrorType.CRATE_NOT_AVAILABLE, "no crate " + crateId + " of the player's");
            return crate;
        }

        /// <summary>
        /// Puts the player's unassigned crate in the player's bank, which holds no other, guarded by the player's
        /// characters that the request names: the crate's timer starts, and it leaves its delivery slot.
        /// </summary>
        public static void Assign(Call call, TAssignSharedCrateToPlayerBankRequest request)
        {
            TSharedCrate crate = OwnCrate(call.Player, request.SharedCrateId);
            if (crate.CrateState != TECrateState.UNASSIGNED) throw new ServiceError(TECustomErrorType.CRATE_NOT_AVAILABLE, "crate " + crate.Id + " is in a bank already");
            var bank = Models.PlayerItem(call.Player, request.PlayerBankId) as TPlayerBank;
            if (bank == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no bank " + request.PlayerBankId);
            bank.PlayerCrateSlots = bank.PlayerCrateSlots ?? new List<string>();
            if (bank.PlayerCrateSlots.Count > 0) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "bank " + bank.Id + " holds a crate already");
            var defenders = request.PlayerCharacterIdSet ?? new List<string>();
            string stranger = defenders.FirstOrDefault(id => !(Models.PlayerItem(call.Player, id) is TPlayerCharacter));
            if (stranger != null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no character " + stranger + " of the player's");

            TCrate gameItem = Models.GameItem<TCrate>(call.Server.Content, crate.ItemId);
            crate.CrateState = TECrateState.ASSIGNED;
            crate.ReadyAtMillis = call.Server.State.Now() + (gameItem != null ? gameItem.TimeToOpenMillis : 0);
            crate.OwnerInfo = new TSharedCrateContestant { PlayerBankId = bank.Id, Defenders = new List<string>(defenders) };
            bank.PlayerCrateSlots.Add(crate.Id);
            bank.Defenders = new List<string>(defenders);
            bank.HadCrateStolen = false;
            call.Changed(crate);
            call.Changed(bank);
            LeaveDelivery(call, crate.Id);
        }

        /// <summary>
        /// Opens the player's crate with the recipe: a timed open only once the crate is ready in its bank; the
        /// recipe's ingredients taken and its reward given, then the crate's own reward; the crate is gone.
        /// </summary>
        private static TProcessRecipeResponse Open<TRecipe>(Call call, string recipeId, string crateId, bool timed) where TRecipe : class
        {
            TSharedCrate crate = OwnCrate(call.Player, crateId);
            if (timed && (crate.CrateState != TECrateState.ASSIGNED || crate.ReadyAtMillis > call.Server.State.Now()))
            {
                throw new ServiceError(TECustomErrorType.CRATE_NOT_READY, "crate " + crate.Id + " is not ready");
            }

            TProcessRecipeResponse answer = Recipes.Process<TRecipe>(call, recipeId, crate.ItemId);
            TCrate gameItem = Models.GameItem<TCrate>(call.Server.Content, crate.ItemId);
            if (gameItem != null) answer.ItemDrops.AddRange(Models.GiveReward(call, gameItem.RewardReference));
            Free(call, crate);
            return answer;
        }

        /// <summary>The crate is gone from the player: out of the shared crates, its bank and its delivery slot.</summary>
        private static void Free(Call call, TSharedCrate crate)
        {
            call.Remove(crate);
            foreach (object item in Models.PlayerItems(call.Player.Models).OfType<TPlayerBank>().Where(b => b.PlayerCrateSlots != null && b.PlayerCrateSlots.Remove(crate.Id)).ToList())
            {
                call.Changed(item);
            }

            LeaveDelivery(call, crate.Id);
        }

        /// <summary>The delivery slot that holds the crate lets it go, and waits for its next one.</summary>
        private static void LeaveDelivery(Call call, string crateId)
        {
            foreach (TPlayerDeliverySlot slot in (List<TPlayerDeliverySlot>)Models.List(call.Player.Models, typeof(TPlayerDeliverySlot), true))
            {
                if (slot.StoredCrate != crateId) continue;
                slot.StoredCrate = null;
                slot.NextDeliveryTime = call.Server.State.Now() + DeliveryPeriodMillis;
                call.Changed(slot);
            }
        }
    }
}
