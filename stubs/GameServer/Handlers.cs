// Stand-in for the game's server: the answer to each service request that the game sends, made from the server's state.
using System;
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Service.Account.Authentication;
using Pepe.Client.Services.Service.Account.Player;
using Pepe.Client.Services.Service.Battlelog;
using Pepe.Client.Services.Service.Reward.Periodic;
using Pepe.Client.Services.Service.Prank;
using Pepe.Client.Services.Service.content;
using Pepe.Client.Services.Service.Notification;
using Pepe.Client.Services.Service.Item.Authenticated;
using Pepe.Client.Services.Service.PlayerItem;
using Pepe.Client.Services.Service.Title;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Login;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Notification;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Registration;
using Pepe.Client.Services.Transport.Account.Authentication.V2.Login;
using Pepe.Client.Services.Transport.Account.Player.V1;
using Pepe.Client.Services.Transport.Account.Social.V1;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.GameContentVersion;
using Pepe.Client.Services.Transport.Model;
using Pepe.Client.Services.Transport.Battle.StolenCrateHistory;
using Pepe.Client.Services.Transport.Data.Game.Item.Reward.Periodic;
using Pepe.Client.Services.Transport.Data.Player.Item.Consumable.Token;
using Pepe.Client.Services.Transport.Data.Player.Item.Reward.Periodic;
using Pepe.Client.Services.Transport.Data.Player.Persisted.Battle;
using Pepe.Client.Services.Transport.PlayerModel;
using Pepe.Client.Services.Transport.Simple;

namespace GameServer
{
    public static class Handlers
    {
        public static void Register(Server server)
        {
            State state = server.State;
            Content content = server.Content;

            // Accounts: a login without credentials registers the device; one with credentials finds its account again.
            server.Handle<LoginV2>(call =>
            {
                var request = call.Get<TLoginV2Request>();
                Account account = request.Credentials == null ? state.Register(request.DeviceId) : Known(state, request.Credentials);
                return new TLoginV2Response
                {
                    AccessToken = new TAccessToken { Key = state.OpenSession(account) },
                    Credentials = Credentials(account),
                    Bound = account.SocialId != null,
                    SocialProfile = new TSocialProfile { PlayerName = account.Name, PlayerLevel = Level(account) }
                };
            }, true);
            server.Handle<Register>(call => new TRegisterResponse { Credentials = Credentials(state.Register(call.Get<TRegisterRequest>().DeviceId)) }, true);
            server.Handle<InternalLogin>(call =>
            {
                Known(state, call.Get<TInternalLoginRequest>().Data);
                return null;
            }, true);
            server.Handle<GetPlayer>(call => new TGetPlayerResponse
            {
                Player = new TPlayer { PlayerName = call.Player.Name, ActiveTitle = call.Player.ActiveTitle, PlayerRating = Level(call.Player) }
            });

            server.Handle<NotificationUpdate>(call =>
            {
                var request = call.Get<TNotificationUpdateRequest>();
                call.Player.NotificationsEnabled = request.Enabled;
                call.Player.PushNotificationToken = request.PushNotificationToken;
                return null;
            });

            // Static data: the game items, the titles, and where each static content archive is.
            server.Handle<ListModels>(call => content.GameItems);
            server.Handle<ListGameTitles>(call => content.Titles);
            server.Handle<GetGameContentVersionConfig>(call =>
            {
                var versions = new Dictionary<TEGameContentType, string>();
                foreach (string type in content.Types)
                {
                    TEGameContentType known;
                    if (Enum.TryParse(type, out known)) versions[known] = content.Version(type);
                }

                return new TGetGameContentVersionConfigResponse
                {
                    GameContentInfo = new TGameContentInfo { CdnPath = "127.0.0.1:" + server.Port + "/" + Content.CdnFolder, GameContentVersion = versions }
                };
            }, true);

            // The player's models.
            server.Handle<ListPlayerModels>(call => call.Player.Models);
            server.Handle<ListSharedModels>(call => call.Player.SharedModels);
            server.Handle<ListPlayerModelsByIds>(call =>
            {
                // The client names a model by its own id or by its game item's id (a currency, the live-ops events).
                var ids = new HashSet<string>(call.Get<TListPlayerModelsByIdsRequest>().PlayerModelIds ?? new List<string>());
                var models = new TListPlayerModelsResponse();
                foreach (object item in Models.PlayerItems(call.Player.Models).ToList())
                {
                    if (ids.Contains(Models.Id(item)) || ids.Contains(Models.Get<string>(item, "ItemId"))) Models.List(models, item.GetType(), true).Add(item);
                }

                return models;
            });
            server.Handle<UpdatePlayerModelClientData>(call =>
            {
                var request = call.Get<TUpdatePlayerItemClientDataRequest>();
                object item = Models.PlayerItem(call.Player, request.PlayerItemId);
                if (item == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no player item " + request.PlayerItemId);
                Models.Set(item, "ClientData", request.ClientData);
                call.Changed(item);
                return new TBoolean { Value = true };
            });
            Recipes.Register(server);

            // The battles fought against the player's defense, but those whose reward was claimed (Pvp.cs).
            server.Handle<ListDefenseLogs>(call => new TPlayerDefenseLogList
            {
                CompetitivePlayDefenseLogEntryList = call.Player.DefenseLogs.Where(l => !call.Player.ClaimedDefenseLogs.Contains(l.Id)).ToList()
            });

            // A periodic reward: the first claim gives its first amount, each later one its amount for every period
            // gone by since the last, up to its cap of the rewarded item.
            server.Handle<ExecuteScheduledPeriodicReward>(call =>
            {
                string typeId = call.Get<TExecuteScheduledPeriodicRewardRequest>().PeriodicRewardTypeId;
                var types = content.GameItems.PeriodicRewardTypeListResponse;
                TPeriodicRewardType type = types == null ? null : types.PeriodicRewardTypeList.Find(t => t.Id == typeId);
                if (type == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no periodic reward " + typeId);
                TPeriodicReward reward = type.PeriodicReward;
                Account player = call.Player;
                var schedules = (List<TScheduledPeriodicReward>)Models.List(player.Models, typeof(TScheduledPeriodicReward), true);
                TScheduledPeriodicReward schedule = schedules.Find(r => r.ItemId == typeId);
                TPlayerToken token = Token(player, reward.ItemId);
                long now = state.Now();
                if (schedule == null)
                {
                    schedule = new TScheduledPeriodicReward { Id = "psr_" + typeId, ItemId = typeId, LastUpdate = now };
                    schedules.Add(schedule);
                    token.Quantity = Math.Max(token.Quantity, Math.Min(reward.FirstAmount, reward.Cap));
                }
                else if (reward.Period > 0)
                {
                    long periods = (now - schedule.LastUpdate) / reward.Period;
                    if (periods > 0)
                    {
                        token.Quantity = (int)Math.Max(token.Quantity, Math.Min(reward.Cap, token.Quantity + periods * reward.Amount));
                        schedule.LastUpdate += periods * reward.Period;
                    }
                }

                schedule.Quantity = token.Quantity;
                schedule.CustomPeriodicReward = reward;
                call.Modified = new TListPlayerModelsResponse
                {
                    ScheduledPeriodicRewardListResponse = new TListScheduledPeriodicRewardResponse { ScheduledPeriodicRewardList = new List<TScheduledPeriodicReward> { schedule } },
                    PlayerTokenListResponse = new TListPlayerTokenResponse { PlayerTokenList = new List<TPlayerToken> { token } }
                };
                return schedule;
            });

            // The crates stolen from the player whose id the request names.
            server.Handle<GetStolenCrateHistory>(call =>
            {
                string playerId = call.Get<TGetStolenCrateHistoryRequest>().PlayerId;
                Account player = state.Accounts.Find(a => a.Owner == playerId);
                if (player == null) throw new ServiceError(404, "no player " + playerId);
                return new TGetStolenCrateHistoryResponse { StolenCrates = player.StolenCrates };
            });
            City.Register(server);
            Goals.Register(server); Inbox.Register(server); Leaderboards.Register(server); LiveOps.Register(server);
            Gacha.Register(server); Store.Register(server);
            Bank.Register(server);
            Characters.Register(server);
            Tutorial.Register(server);
            Campaign.Register(server);
            Analytics.Register(server);
            Profile.Register(server);
            Social.Register(server);
            Alliance.Register(server);
            Pvp.Register(server);
        }

        /// <summary>The player's token of the item, made (with none of it) when the player has none yet.</summary>
        private static TPlayerToken Token(Account player, string itemId)
        {
            player.Models.PlayerTokenListResponse = player.Models.PlayerTokenListResponse ?? new TListPlayerTokenResponse { PlayerTokenList = new List<TPlayerToken>() };
            List<TPlayerToken> tokens = player.Models.PlayerTokenListResponse.PlayerTokenList;
            TPlayerToken token = tokens.Find(t => t.ItemId == itemId);
            if (token == null)
            {
                token = new TPlayerToken { Id = "pt_" + itemId, ItemId = itemId };
                tokens.Add(token);
            }

            return token;
        }

        private static Account Known(State state, TCredentials credentials)
        {
            Account account = state.Find(credentials);
            if (account == null) throw new ServiceError(TECustomErrorType.GENERIC_ACCESS_DENIED, "unknown credentials");
            return account;
        }

        public static TCredentials Credentials(Account account)
        {
            return new TCredentials { Owner = account.Owner, Login = account.Login, Password = account.Password };
        }

        /// <summary>The player's account level: that of its account progression model, 1 before it has one.</summary>
        public static int Level(Account account)
        {
            var progression = account.Models.PlayerAccountProgressionListResponse;
            return progression != null && progression.PlayerAccountProgressionList != null && progression.PlayerAccountProgressionList.Count > 0
                ? progression.PlayerAccountProgressionList[0].Level
                : 1;
        }
    }
}
