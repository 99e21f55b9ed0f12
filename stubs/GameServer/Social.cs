// Stand-in for the game's server, part of it: the social profiles (Google Play, Game Center, Facebook) bound to the
// accounts, the logins with them, and the device's push notification settings.
using System.Collections.Generic;
using Pepe.Client.Services.Service.Account.Authentication;
using Pepe.Client.Services.Service.Account.Pushnotification;
using Pepe.Client.Services.Service.Account.Social;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Login;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Pushnotification;
using Pepe.Client.Services.Transport.Account.Authentication.V2.Login;
using Pepe.Client.Services.Transport.Account.Social.V1;
using Pepe.Client.Services.Transport.Account.Social.V2;
using Pepe.Client.Services.Transport.error;
using Thrift.Protocol;

namespace GameServer
{
    /// <summary>
    /// An account has at most one social profile bound, found by the profile's player id (Facebook's id). A login
    /// with a profile finds the account bound to it (SocialLoginV2 makes and binds a new one where none is); a bind
    /// moves the profile to the caller's account, but where another account holds it, BindV2 without force answers
    /// that account (not bound: the conflict the player settles) and the older binds refuse it.
    /// </summary>
    public static class Social
    {
        public static void Register(Server server)
        {
            State state = server.State;

            server.Handle<SocialLoginV2>(call =>
            {
                var request = call.Get<TSocialLoginV2Request>();
                string id = Id(request.SocialCredentials);
                Account account = Bound(state, id);
                if (account == null)
                {
                    account = state.Register(request.DeviceId);
                    account.SocialId = id;
                }

                return new TSocialLoginV2Response
                {
                    AccessToken = new TAccessToken { Key = state.OpenSession(account) },
                    Bound = true,
                    Credentials = Handlers.Credentials(account),
                    SocialProfile = Profile(account)
                };
            }, true);
            server.Handle<BindV2>(call =>
            {
                var request = call.Get<TBindV2Request>();
                string id = Id(request.SocialCredentials);
                Account other = Bound(state, id);
                if (other != null && other != call.Player && !request.Force)
                {
                    return new TBindV2Response { Success = false, Credentials = Handlers.Credentials(other), SocialProfile = Profile(other) };
                }

                Bind(state, call.Player, id);
                return new TBindV2Response { Success = true, Credentials = Handlers.Credentials(call.Player), SocialProfile = Profile(call.Player) };
            });
            server.Handle<UnbindV2>(call => Unbind(call.Player, Id(call.Get<TUnbindV2Request>().SocialCredentials)));

            server.Handle<FacebookLogin>(call => new TSocialLoginResponse { Credentials = Handlers.Credentials(Known(state, call.Get<TFacebookLoginRequest>().Data.Fbid)) }, true);
            server.Handle<GooglePlayLogin>(call => Login(state, call.Get<TGooglePlayLoginRequest>().Data.PlayerId), true);
            server.Handle<AppleGameCenterLogin>(call => Login(state, call.Get<TAppleGameCenterLoginRequest>().Data.PlayerId), true);
            server.Handle<FacebookProfileBind>(call => Bind(state, call.Player, call.Get<TBindFacebookProfileRequest>().SocialCredentials.Fbid, true));
            server.Handle<GooglePlayProfileBind>(call => Bind(state, call.Player, call.Get<TBindGooglePlayProfileRequest>().SocialCredentials.PlayerId, true));
            server.Handle<AppleGameCenterProfileBind>(call => Bind(state, call.Player, call.Get<TBindAppleGameCenterProfileRequest>().SocialCredentials.PlayerId, true));
            server.Handle<FacebookProfileUnbind>(call => Unbind(call.Player, call.Get<TUnbindFacebookProfileRequest>().Credentials.Fbid));
            server.Handle<GooglePlayProfileUnbind>(call => Unbind(call.Player, call.Get<TUnbindGooglePlayProfileRequest>().Credentials.PlayerId));
            server.Handle<AppleGameCenterProfileUnbind>(call => Unbind(call.Player, call.Get<TUnbindAppleGameCenterProfileRequest>().Credentials.PlayerId));
            server.Handle<GooglePlayProfileFind>(call => Find(state, call.Get<TFindGooglePlayProfileRequest>().Credentials.PlayerId));
            server.Handle<AppleGameCenterProfileFind>(call => Find(state, call.Get<TFindAppleGameCenterProfileRequest>().Credentials.PlayerId));

            server.Handle<PushNotificationInfo>(call =>
            {
                var request = call.Get<TPushNotificationInfoRequest>();
                call.Player.NotificationsEnabled = request.Enabled;
                call.Player.PushNotificationToken = request.PushNotificationToken;
                return null;
            });
        }

        /// <summary>The profile's player id among the credentials (the client sends it as Game Center's, whatever the platform).</summary>
        private static string Id(Dictionary<TESocialCredentialParameterType, string> credentials)
        {
            string id;
            if (credentials == null || !credentials.TryGetValue(TESocialCredentialParameterType.GamecenterPlayerId, out id) || string.IsNullOrEmpty(id))
                throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no social player id");
            return id;
        }

        private static Account Bound(State state, string id)
        {
            return string.IsNullOrEmpty(id) ? null : state.Accounts.Find(a => a.SocialId == id);
        }

        private static Account Known(State state, string id)
        {
            Account account = Bound(state, id);
            if (account == null) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no account bound to " + id);
            return account;
        }

        private static TBase Login(State state, string id)
        {
            Known(state, id);
            return null;
        }

        private static TFindProfileResponse Find(State state, string id)
        {
            Account account = Known(state, id);
            return new TFindProfileResponse { PlayerLevel = Handlers.Level(account), PlayerName = account.Name };
        }

        /// <summary>Binds the profile to the account, taking it from another account unless it is to be refused there.</summary>
        private static TBase Bind(State state, Account account, string id, bool refuseOther = false)
        {
            if (string.IsNullOrEmpty(id)) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "no social player id");
            Account other = Bound(state, id);
            if (other != null && other != account)
            {
                if (refuseOther) throw new ServiceError(TECustomErrorType.USER_TITAN_ALREADY_BOUND, id + " is bound to another account");
                other.SocialId = null;
            }

            account.SocialId = id;
            return null;
        }

        private static TBase Unbind(Account account, string id)
        {
            if (id == null || account.SocialId != id) throw new ServiceError(TECustomErrorType.PepeBusinessLogicError, "not bound to " + id);
            account.SocialId = null;
            return null;
        }

        private static TSocialProfile Profile(Account account)
        {
            return new TSocialProfile { PlayerName = account.Name, PlayerLevel = Handlers.Level(account) };
        }
    }
}
