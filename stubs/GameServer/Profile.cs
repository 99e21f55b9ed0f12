// Stand-in for the game's server, part of it: the players' profiles (with their alliance, league standing, quests and last raid), their titles and the changes of their names.
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Service.Account.Player;
using Pepe.Client.Services.Service.Name;
using Pepe.Client.Services.Service.PlayerProfile;
using Pepe.Client.Services.Service.Title;
using Pepe.Client.Services.Transport.Account.Player.V1;
using Pepe.Client.Services.Transport.Data.Game.Config.Name;
using Pepe.Client.Services.Transport.Data.Game.Item;
using Pepe.Client.Services.Transport.Data.Game.Item.Alliance;
using Pepe.Client.Services.Transport.Data.Player.Item.Alliance;
using Pepe.Client.Services.Transport.Data.Player.Item.Character;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.Name;
using Pepe.Client.Services.Transport.PlayerProfileCharacter;
using Pepe.Client.Services.Transport.PlayerProfilePvp;
using Pepe.Client.Services.Transport.PlayerProfileQuests;
using Pepe.Client.Services.Transport.PlayerProfileRequest;
using Pepe.Client.Services.Transport.PlayerProfileResponse;
using Pepe.Client.Services.Transport.Title;

namespace GameServer
{
    public static class Profile
    {
        public static void Register(Server server)
        {
            State state = server.State;
            // How often a name may be changed in a reset period, and its price by the changes made (data/game-name-config.json).
            TGameNameConfig names = server.Content.Read<TGameNameConfig>("game-name-config.json");

            server.Handle<GetMyProfile>(call => new TPlayerProfileResponse { PlayerProfile = Of(server, call.Player) });
            server.Handle<GetPlayerProfile>(call =>
            {
                string id = call.Get<TPlayerProfileRequest>().PlayerIdentifier;
                Account player = state.Accounts.Find(a => a.Owner == id);
                if (player == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no player " + id);
                return new TPlayerProfileResponse { PlayerProfile = Of(server, player) };
            });

            // The active title: one that the player holds, or none.
            server.Handle<ChangeActivePlayerTitle>(call =>
            {
                string title = call.Get<TChangePlayerActiveTitleRequest>().NewTitle;
                var titles = call.Player.Models.PlayerTitlesListResponse;
                if (titles == null || !titles.PlayerTitlesList.Any(t => t.AvailableTitles.Contains(title)))
                    throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "title not held: " + title);
                call.Player.ActiveTitle = title;
                return null;
            });
            server.Handle<DisablePlayerTitle>(call =>
            {
                call.Player.ActiveTitle = null;
                return null;
            });

            // The name: chosen once for free; changed after that for the price of the changes made in the period
            // (the top price past the curve's end), as long as the period allows more. A blank or one-letter name is refused.
            server.Handle<ChangePlayerName>(call =>
            {
                string name = call.Get<TPlayerNameChangeRequest>().PlayerName;
                if (!Valid(name)) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "name refused: " + name);
                call.Player.Name = name;
                return new TPlayerNameChangeResponse { Success = true };
            });
            server.Handle<GameNameConfig>(call => names);
            server.Handle<GetPlayerNameStatus>(call =>
            {
                Account player = NewPeriod(call.Player, names, state.Now());
                return new TGetPlayerNameStatusResponse { CurrentChanges = player.NameChanges, FirstNameChangeTimestamp = player.FirstNameChange };
            });
            server.Handle<BuyChangePlayerName>(call =>
            {
                string name = call.Get<TBuyNameChangeRequest>().DesiredName;
                Account player = NewPeriod(call.Player, names, state.Now());
                if (!Valid(name) || player.NameChanges >= names.AllowedNameChanges)
                    return new TBuyNameChangeResponse { ChangeNameResult = TEChangeNameResult.Unknown, CurrentNameChanges = player.NameChanges };

                Dictionary<int, List<TQuantifiedGameItemReference>> prices = names.ScalingPrice.PaymentItems;
                List<TQuantifiedGameItemReference> price;
                if (!prices.TryGetValue(player.NameChanges, out price)) price = prices.Count == 0 ? new List<TQuantifiedGameItemReference>() : prices[prices.Keys.Max()];
                foreach (TQuantifiedGameItemReference cost in price) Models.Take(call, cost.ItemIdentifier, cost.ItemAmount);
                player.Name = name;
                if (player.NameChanges++ == 0) player.FirstNameChange = state.Now();
                return new TBuyNameChangeResponse { ChangeNameResult = TEChangeNameResult.CHANGE_NAME_SUCCESS, CurrentNameChanges = player.NameChanges };
            });
        }

        /// <summary>
        /// The player's profile: name, level, active title, the characters held, the alliance the player is in (none
        /// outside one), its league standing, the quests claimed and the characters of its last raid (none before one).
        /// </summary>
        private static TPlayerProfile Of(Server server, Account player)
        {
            var characters = player.Models.PlayerCharacterListResponse;
            List<TPlayerCharacter> held = characters == null ? new List<TPlayerCharacter>() : characters.PlayerCharacterList;
            TPlayerAlliance alliance = GameServer.Alliance.Of(player);
            bool member = GameServer.Alliance.IsMember(alliance);
            return new TPlayerProfile
            {
                Id = player.Owner,
                Name = player.Name,
                Level = Handlers.Level(player),
                Title = player.ActiveTitle,
                Characters = held.Where(c => c.Quantity > 0)
                    .Select(c => new TPlayerProfileCharacter { Id = c.ItemId, Level = c.Level, Quality = c.Quality, Evolution = c.Evolution }).ToList(),
                Alliance = !member ? null : new TAlliance
                {
                    Id = alliance.AllianceId, Name = alliance.Name, Source = alliance.FlagSourceId, Palette = alliance.FlagPaletteId,
                    Leader = alliance.Players != null && alliance.Players.Any(p => p.Id == player.Owner && p.Role == TERoleInAlliance.TIRIA_LEADER)
                },
                League = Leaderboards.Standing(server, player),
                Quests = new TPlayerProfileQuests { CompletedCount = player.ClaimedQuests.Count, LatestCompletedTitle = player.ClaimedQuests.LastOrDefault() },
                Pvp = player.LastBattleCharacters == null ? null : new TPlayerProfilePvp
                {
                    LastBattleCharacterIds = player.LastBattleCharacters.Select(id => held.Find(c => c.Id == id)).Where(c => c != null).Select(c => c.ItemId).ToList()
                }
            };
        }

        private static bool Valid(string name)
        {
            return name != null && name.Trim().Length > 1;
        }

        /// <summary>The player, with the name changes counted afresh once the period since the first one is over.</summary>
        private static Account NewPeriod(Account player, TGameNameConfig names, long now)
        {
            if (names.CounterResetPeriod > 0 && player.NameChanges > 0 && now >= player.FirstNameChange + names.CounterResetPeriod)
            {
                player.NameChanges = 0;
                player.FirstNameChange = 0;
            }

            return player;
        }
    }
}
