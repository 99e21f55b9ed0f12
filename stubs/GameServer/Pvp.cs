// Stand-in for the game's server: PvP (the matchmaking of the server's other players, the raids on their banks, the
// revenges on a crate's thief) and the defense logs that the raided player claims a reward from.
using System;
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Service.Battlelog;
using Pepe.Client.Services.Service.Prank;
using Pepe.Client.Services.Service.Prank.Matchmaking;
using Pepe.Client.Services.Service.Prank.PlayerRaid;
using Pepe.Client.Services.Transport.Battle;
using Pepe.Client.Services.Transport.Battle.StolenCrateHistory;
using Pepe.Client.Services.Transport.Data.Game.Config.Battle.Competitive;
using Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.Currency;
using Pepe.Client.Services.Transport.Data.Game.Item.Placeable.Building.Bank;
using Pepe.Client.Services.Transport.Data.Player.Item.BattleLog;
using Pepe.Client.Services.Transport.Data.Player.Item.Character;
using Pepe.Client.Services.Transport.Data.Player.Item.Crate;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.Bank;
using Pepe.Client.Services.Transport.Data.Player.Item.Pvp.Component.Raid;
using Pepe.Client.Services.Transport.Data.Shared.Item.Crate;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Matchmaking.V1;
using Pepe.Client.Services.Transport.PlayerModel;

namespace GameServer
{
    /// <summary>
    /// The opponents of a search are the server's other players whose bank holds a crate (its own, not stolen), each
    /// with it and its bank's defenders (its characters while it has none); a refresh counts against the battle
    /// configuration's MaximumRefreshesBeforeBattle, and a battle starts the count afresh. A raid costs the
    /// configuration's battle cost. Won, it gives the winner's reward, its stars to the solo star crate's round and
    /// the trophies at stake (that the loser loses), and the crate at stake is stolen: the thief contests it from its
    /// own bank with its attackers, and the robbed player may take revenge on the thief while it stands; a revenge won
    /// takes the crate back. Every raid leaves a defense log with the defender, whose reward the defender claims once.
    /// </summary>
    public static class Pvp
    {
        /// <summary>How long a search's opponents stand before the client searches again.</summary>
        private const long ResultMillis = 10 * 60 * 1000L;

        /// <summary>The trophies at stake in a raid, and the rewards of a won raid and of a defense.</summary>
        private const int TrophiesAtStake = 20;
        private const string WinReward = "reward_raid_win";
        private const string DefenseReward = "reward_defense";

        private static readonly Random Random = new Random();

        public static void Register(Server server)
        {
            server.Handle<MatchmakingSearch>(call => Search(call, false));
            server.Handle<MatchmakingRefresh>(call => Search(call, true));

            server.Handle<StartRaid>(call =>
            {
                Account target = Opponent(call, call.Get<TStartRaidRequest>().MatchmakingTargetId);
                TSharedCrate crate = BankCrate(target);
                return new TStartRaidResponse { PlayerRaidId = Start(call, target, crate), Seed = Random.Next() };
            });
            server.Handle<StartRevenge>(call =>
            {
                var request = call.Get<TStartRevengeRequest>();
                TSharedCrate crate = Stolen(call.Player, request.SharedCrateId);
                if (crate.ContestantId != request.PlayerId) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "crate " + crate.Id + " was not stolen by " + request.PlayerId);
                return new TStartRevengeResponse { PlayerRaidId = Start(call, Opponent(call, request.PlayerId), crate), Seed = Random.Next() };
            });
            server.Handle<EndRaid>(call => End(call, call.Get<TEndRaidRequest>()));

            // The thief of the player's stolen crate, whom a revenge fights.
            server.Handle<RevengeInfo>(call =>
            {
                TSharedCrate crate = Stolen(call.Player, call.Get<TRevengeInfoRequest>().SharedCrateId);
                Account thief = Opponent(call, crate.ContestantId);
                return new TRevengeInfoResponse
                {
                    PlayerId = thief.Owner, Name = thief.Name, Level = Handlers.Level(thief), Rating = Trophies(call.Server.Content, thief),
                    Region = Region(call.Server.Content, thief), DefenderList = Defenders(thief, crate.ContestantInfo.Defenders)
                };
            });
            // Who contests the crate of the named player's bank (its thief, beside the crate's owner), or stole it; none when nobody did.
            server.Handle<GetBankStolenCrateEntry>(call =>
            {
                var request = call.Get<TGetBankStolenCrateHistoryRequest>();
                Account player = call.Server.State.Accounts.Find(a => a.Owner == request.PlayerId);
                if (player == null) throw new ServiceError(404, "no player " + request.PlayerId);
                TSharedCrate crate = Bank.Crates(player).Find(c => c.ContestantId != null &&
                    (c.OwnerId == player.Owner && c.OwnerInfo.PlayerBankId == request.BankId || c.ContestantId == player.Owner && c.ContestantInfo.PlayerBankId == request.BankId));
                string thiefId;
                if (crate != null) thiefId = crate.ContestantId;
                else if (!player.StolenCrates.TryGetValue(request.BankId ?? "", out thiefId)) return new TGetBankStolenCrateHistoryResponse();
                Account thief = call.Server.State.Accounts.Find(a => a.Owner == thiefId), owner = crate != null ? call.Server.State.Accounts.Find(a => a.Owner == crate.OwnerId) : player;
                return new TGetBankStolenCrateHistoryResponse
                {
                    ThiefInfo = new TThiefInfo
                    {
                        ThiefId = thief.Owner, Name = thief.Name, Level = Handlers.Level(thief), Trophies = Trophies(call.Server.Content, thief), ThiefTitle = thief.ActiveTitle,
                        BankRegion = Region(call.Server.Content, thief), ThiefDefenders = Defenders(thief, crate != null ? crate.ContestantInfo.Defenders : null),
                        DefenderName = owner.Name, DefenderLevel = Handlers.Level(owner), DefenderTrophies = Trophies(call.Server.Content, owner), DefenderTitle = owner.ActiveTitle
                    }
                };
            });

            // A defense log's reward, claimed once.
            server.Handle<ClaimDefenderReward>(call =>
            {
                string id = call.Get<TClaimBattleLogRewardRequest>().PlayerDefenseLogEntryId;
                TPlayerCompetitivePlayDefenseLogEntry log = call.Player.DefenseLogs.Find(l => l.Id == id);
                if (log == null || call.Player.ClaimedDefenseLogs.Contains(id)) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no defense reward to claim in " + id);
                foreach (TItemDrop drop in log.DefenderReward) Models.Give(call, drop.ItemId, drop.Amount);
                call.Player.ClaimedDefenseLogs.Add(id);
                return null;
            });
        }

        /// <summary>The server's other players whose bank holds a crate to raid; a refresh is counted, and refused past the configuration's most.</summary>
        private static TMatchmakingSearchResult Search(Call call, bool refresh)
        {
            if (refresh && call.Player.MatchmakingRefreshes >= Config(call).MaximumRefreshesBeforeBattle)
            {
                throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no matchmaking refresh left before a battle");
            }

            if (refresh) call.Player.MatchmakingRefreshes++;
            Content content = call.Server.Content;
            return new TMatchmakingSearchResult
            {
                CurrentSearchRefreshes = call.Player.MatchmakingRefreshes,
                ResultExpirationTimeout = call.Server.State.Now() + ResultMillis,
                MatchmakingEntryList = call.Server.State.Accounts.Where(a => a != call.Player && PlayerBank(a) != null && BankCrate(a) != null).Select(a =>
                {
                    TSharedCrate crate = BankCrate(a);
                    return new TMatchmakingEntry
                    {
                        TargetId = a.Owner, MatchmakingId = a.Owner, Name = a.Name, Level = Handlers.Level(a), ActiveTitle = a.ActiveTitle,
                        TargetRegion = Region(content, a), Trophies = Trophies(content, a), MaxTrophiesAwarded = TrophiesAtStake,
                        CrateIdentifier = crate.ItemId, ReadyAtMillis = crate.ReadyAtMillis,
                        DefenderList = Defenders(a, PlayerBank(a).Defenders)
                    };
                }).ToList()
            };
        }

        /// <summary>Starts the player's raid on the target for the crate (none: a bank without one) at the battle's cost; returns the raid's id.</summary>
        private static string Start(Call call, Account target, TSharedCrate crate)
        {
            TCompetitivePlayConfig config = Config(call);
            Models.Take(call, config.BattleCostItemId, config.BattleCostQuantity);
            var raid = new TPlayerRaid { Id = "raid_" + Guid.NewGuid().ToString("N").Substring(0, 12), ItemId = "raid", Quantity = 1, State = TEPlayerRaidState.STARTED };
            Models.List(call.Player.Models, typeof(TPlayerRaid), true).Add(raid);
            call.Changed(raid);
            call.Player.MatchmakingRefreshes = 0;
            call.Player.RaidTarget = target.Owner;
            call.Player.RaidCrate = crate != null ? crate.Id : null;
            return raid.Id;
        }

        /// <summary>
        /// Ends the player's raid: the trophies at stake go to the winner; a win gives its reward and takes the crate
        /// at stake (back, in a revenge); the defender gets a defense log with its reward to claim.
        /// </summary>
        private static TEndRaidResponse End(Call call, TEndRaidRequest request)
        {
            Account player = call.Player;
            var raid = Models.PlayerItem(player, request.PlayerRaidId) as TPlayerRaid;
            if (raid == null || player.RaidTarget == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no raid " + request.PlayerRaidId + " being fought");
            Account target = Opponent(call, player.RaidTarget);
            TSharedCrate crate = Bank.Crates(player).Concat(Bank.Crates(target)).FirstOrDefault(c => c.Id == player.RaidCrate);
            call.Remove(raid);
            player.RaidTarget = player.RaidCrate = null;
            player.LastBattleCharacters = request.PlayerCharacterIds;

            var defense = new Call { Player = target, Server = call.Server };
            int lost = request.Win ? MoveTrophies(defense, call) : MoveTrophies(call, defense);
            var drops = new List<TItemDrop>();
            if (request.Win)
            {
                drops = Models.GiveReward(call, WinReward);
                Bank.CountStars(call, request.StarCount);
                if (crate != null && crate.OwnerId == player.Owner) Recover(call, target, crate);
                else if (crate != null) Steal(call, target, crate, request.PlayerCharacterIds);
            }

            target.DefenseLogs.Add(new TPlayerCompetitivePlayDefenseLogEntry
            {
                Id = "dl_" + Guid.NewGuid().ToString("N").Substring(0, 12), CreatedOn = call.Server.State.Now(), BankId = PlayerBank(target).Id,
                AttackerPlayerId = player.Owner, AttackerName = player.Name, AttackerLevel = Handlers.Level(player), AttackerTrophies = Trophies(call.Server.Content, player),
                NumberOfStars = request.StarCount, EarnedTrophies = request.Win ? -lost : TrophiesAtStake, DefenderReward = Models.Draw(call.Server.Content, DefenseReward),
                AttackerCharacters = Snapshots(player, request.PlayerCharacterIds), DefenderCharacters = Snapshots(target, PlayerBank(target).Defenders)
            });
            return new TEndRaidResponse { ItemDrops = drops, TrophiesOutcome = request.Win ? TrophiesAtStake : -lost };
        }

        /// <summary>The thief contests the crate from its own bank with its attackers; the crate's owner had it stolen.</summary>
        public static void Steal(Call thief, Account owner, TSharedCrate crate, List<string> attackers)
        {
            crate.ContestState = TECrateContestState.REVENGE_AVAILABLE;
            crate.ContestantId = thief.Player.Owner;
            crate.ContestantInfo = new TSharedCrateContestant { PlayerBankId = PlayerBank(thief.Player).Id, Defenders = new List<string>(attackers ?? new List<string>()) };
            if (!Bank.Crates(thief.Player).Contains(crate)) Bank.Crates(thief.Player).Add(crate);
            owner.StolenCrates[crate.OwnerInfo.PlayerBankId] = thief.Player.Owner;
            thief.Changed(crate);
        }

        /// <summary>The owner takes the crate back from its thief.</summary>
        private static void Recover(Call owner, Account thief, TSharedCrate crate)
        {
            Bank.Crates(thief).Remove(crate);
            owner.Player.StolenCrates.Remove(crate.OwnerInfo.PlayerBankId);
            crate.ContestState = TECrateContestState.NOT_CONTESTED;
            crate.ContestantId = null;
            crate.ContestantInfo = null;
            owner.Changed(crate);
        }

        /// <summary>The winner wins the trophies at stake; the loser loses them, or as many as it has (the most it held counted first): returns how many it lost.</summary>
        private static int MoveTrophies(Call loser, Call winner)
        {
            string trophy = Models.GameItems(loser.Server.Content).OfType<TCurrency>().First(c => c.CurrencyBehaviour == TECurrencyBehaviour.TROPHY).Id;
            int lost = Math.Min(TrophiesAtStake, Models.Quantity(loser.Player, trophy));
            loser.Player.HighestTrophies = Math.Max(loser.Player.HighestTrophies, Models.Quantity(loser.Player, trophy));
            Models.Take(loser, trophy, lost);
            Models.Give(winner, trophy, TrophiesAtStake);
            return lost;
        }

        private static int Trophies(Content content, Account player)
        {
            return Models.GameItems(content).OfType<TCurrency>().Where(c => c.CurrencyBehaviour == TECurrencyBehaviour.TROPHY).Sum(c => Models.Quantity(player, c.Id));
        }

        private static TCompetitivePlayConfig Config(Call call)
        {
            return Models.GameItems(call.Server.Content).OfType<TCompetitivePlayConfig>().First();
        }

        /// <summary>Another player than the call's, by id.</summary>
        private static Account Opponent(Call call, string playerId)
        {
            Account opponent = call.Server.State.Accounts.Find(a => a.Owner == playerId && a != call.Player);
            if (opponent == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no opponent " + playerId);
            return opponent;
        }

        /// <summary>The player's own crate with the id that a thief contests.</summary>
        private static TSharedCrate Stolen(Account player, string crateId)
        {
            TSharedCrate crate = Bank.Crates(player).Find(c => c.Id == crateId && c.OwnerId == player.Owner && c.ContestantId != null);
            if (crate == null) throw new ServiceError(TECustomErrorType.CRATE_NOT_AVAILABLE, "no stolen crate " + crateId + " of the player's");
            return crate;
        }

        private static TPlayerBank PlayerBank(Account player)
        {
            return Models.PlayerItems(player.Models).OfType<TPlayerBank>().FirstOrDefault();
        }

        /// <summary>The crate that the player's bank holds, its own and not stolen; null when none.</summary>
        private static TSharedCrate BankCrate(Account player)
        {
            TPlayerBank bank = PlayerBank(player);
            return Bank.Crates(player).Find(c => c.OwnerId == player.Owner && c.ContestantId == null && c.CrateState == TECrateState.ASSIGNED && c.OwnerInfo.PlayerBankId == bank.Id);
        }

        /// <summary>The region of the player's bank.</summary>
        private static string Region(Content content, Account player)
        {
            TBank bank = Models.GameItem<TBank>(content, PlayerBank(player).ItemId);
            return bank != null && bank.RelatedRegionList != null ? bank.RelatedRegionList.FirstOrDefault() : null;
        }

        /// <summary>The player's characters with the ids; all of them when none are named.</summary>
        private static List<TPlayerCharacter> Characters(Account player, List<string> ids)
        {
            var characters = Models.PlayerItems(player.Models).OfType<TPlayerCharacter>();
            return (ids == null || ids.Count == 0 ? characters : characters.Where(c => ids.Contains(c.Id))).ToList();
        }

        private static List<TMatchmakingDefender> Defenders(Account player, List<string> ids)
        {
            return Characters(player, ids).Select(c => new TMatchmakingDefender { CharacterId = c.ItemId, Level = c.Level, Quality = c.Quality, Evolution = c.Evolution }).ToList();
        }

        private static List<TPlayerCharacterSnapshot> Snapshots(Account player, List<string> ids)
        {
            return Characters(player, ids).Select(c => new TPlayerCharacterSnapshot { CharacterItemId = c.ItemId, Level = c.Level, Quality = c.Quality, Evolution = c.Evolution }).ToList();
        }
    }
}
