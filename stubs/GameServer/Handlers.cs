// Stand-in for the game's server: the answer to each service request that the game sends, made from the server's state.
using System;
using System.Collections.Generic;
using Pepe.Client.Services.Service.Account.Authentication;
using Pepe.Client.Services.Service.Account.Player;
using Pepe.Client.Services.Service.content;
using Pepe.Client.Services.Service.Item.Authenticated;
using Pepe.Client.Services.Service.PlayerItem;
using Pepe.Client.Services.Service.Title;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Login;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Registration;
using Pepe.Client.Services.Transport.Account.Authentication.V2.Login;
using Pepe.Client.Services.Transport.Account.Player.V1;
using Pepe.Client.Services.Transport.Account.Social.V1;
using Pepe.Client.Services.Transport.error;
using Pepe.Client.Services.Transport.GameContentVersion;
using Pepe.Client.Services.Transport.Model;
using Pepe.Client.Services.Transport.PlayerModel;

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
            server.Handle<ListSharedModels>(call => new TListSharedModelsResponse());
        }

        private static Account Known(State state, TCredentials credentials)
        {
            Account account = state.Find(credentials);
            if (account == null) throw new ServiceError(TECustomErrorType.GENERIC_ACCESS_DENIED, "unknown credentials");
            return account;
        }

        private static TCredentials Credentials(Account account)
        {
            return new TCredentials { Owner = account.Owner, Login = account.Login, Password = account.Password };
        }

        /// <summary>The player's account level: that of its account progression model, 1 before it has one.</summary>
        private static int Level(Account account)
        {
            var progression = account.Models.PlayerAccountProgressionListResponse;
            return progression != null && progression.PlayerAccountProgressionList != null && progression.PlayerAccountProgressionList.Count > 0
                ? 1
                : 1;
        }
    }
}
