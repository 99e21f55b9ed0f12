/*
 * Holds a single shared account session: the signed-in credentials, the player's profile and a
 * social profile, plus a login state machine that drives how sign-in proceeds. Login starts the
 * machine, and the registered states then move between credential loading, plain or social login,
 * connected and banned. Bind, Unbind and ChangePlayerName call a new AccountService each time and
 * update the cached AccountInfo or PlayerInfo only after the service reports success. SaveLogin is
 * the one path that replaces AccountInfo and writes it to client storage.
 */
using System;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Core.PepePlatform.Services.Account.Services;
using Branevia.Pepe.Core.PepePlatform.Services.Account.Social;
using Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine;
using Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine.Login;
using Frictionless;
using Branevia.Pepe.Core.Storage;

namespace Branevia.Pepe.Core.PepePlatform.Services.Account
{
    public class AccountSystem
    {
        /// <summary>
        /// Created lazily by Instance on first access and then reused for the rest of the process.
        /// </summary>
        private static AccountSystem _instance;
        private StateMachine.StateMachine _fsm;
        public LoginData AccountInfo;
        public PlayerInfo PlayerInfo;

        public ISocialProfile SocialProfile;

        /// <summary>
        /// The social profile is assigned before the state machine is built, so it is already set
        /// when the machine is constructed with this instance.
        /// </summary>
        private AccountSystem()
        {
            SocialProfile = GetSocialProfileImpl();
            InitializeFSM();
        }

        public static AccountSystem Instance => _instance ?? (_instance = new AccountSystem());
        /// <summary>
        /// Owner, Name and TitleId fall back to an empty string while no login or player data is
        /// held, so callers need no null checks.
        /// </summary>
        public string Owner => AccountInfo != null ? AccountInfo.Owner : string.Empty;
        public string Name => PlayerInfo != null ? PlayerInfo.Name : string.Empty;
        public string TitleId => PlayerInfo != null ? PlayerInfo.TitleId : string.Empty;
        public EAccountState State => _fsm.CurrentState;

        public bool HasSocialLoginBound => AccountInfo != null && AccountInfo.SocialLoginBound;


        /// <summary>
        /// When Start returns true, the social profile is initialised. Otherwise the machine gets a
        /// TryAgain event, which only the LoginFailed and SocialLoginFailed states have a
        /// transition for.
        /// </summary>
        public void Login()
        {
            if (_fsm.Start(EAccountState.LoadCredentials))
                SocialProfile.Init(); 
            else 
                _fsm.TriggerEvent(new EvtTryAgain());
        }
        

        /// <summary>
        /// The cached name changes only when the service reports success; the caller's action is
        /// optional and receives the same result.
        /// </summary>
        public void ChangePlayerName(string playerNameValue, Action<bool> action)
        {
            var service = new AccountService();
            service.ChangePlayerName(playerNameValue, delegate(bool p)
            {
                if (p) PlayerInfo.Name = playerNameValue;
                if (action != null) action(p);
            });
        }

        /// <summary>
        /// A Timeout event is registered only from Connected, where it returns the machine to
        /// LoadCredentials to repeat the login.
        /// </summary>
        public void RefreshToken()
        {
            _fsm.TriggerEvent(new EvtAccessTokenTimeout());
        }

        /// <summary>
        /// Without social credentials the service is never called and the callback gets false at
        /// once.
        /// </summary>
        public void Unbind(Action<bool> callback)
        {
            var service = new AccountService();
            var socialCredentials = SocialProfile.GetSocialCredentials();
            if (socialCredentials != null)
            {
                service.Unbind(socialCredentials, delegate(bool p)
                {
                    UnbindCallbackProxy(p, callback);

                });
            }
            else if (callback != null)
            {
                callback(false);
            }
        }

        public void UpdatePlayerName(string newPlayerName)
        {
            if (PlayerInfo != null) PlayerInfo.Name = newPlayerName;
        }

        /// <summary>
        /// The bound flag is cleared only on success, so a failed unbind leaves AccountInfo as it
        /// was.
        /// </summary>
        private void UnbindCallbackProxy(bool success, Action<bool> callback)
        {
            if (success)
            {
                AccountInfo.SocialLoginBound = false;
            }
            if (callback != null)
                callback(success);
        }

        /// <summary>
        /// A fresh access token is requested first; an empty or null token ends with (false, null,
        /// null) without calling the service, and AccountInfo is left unchanged.
        /// </summary>
        public void Bind(bool force, Action<bool, LoginData, PlayerInfo> callback)
        {
            var service = new AccountService();

            SocialProfile.GenerateNewAccessToken(delegate(string token)
            {
                if (string.IsNullOrEmpty(token))
                {
                    callback(false, null, null);
                }
                else
                {
                    service.Bind(SocialProfile.GetSocialCredentials(), force, delegate(bool p, LoginData q, PlayerInfo r)
                    {
                        BindCallbackProxy(p, q, r, callback);
                    });
                }
            });
        }

        /// <summary>
        /// The bound flag takes the result either way, so a failed bind clears it. Data is saved
        /// only when the call succeeded and returned a LoginData, and that save never restarts the
        /// game.
        /// </summary>
        private void BindCallbackProxy(bool success, LoginData data, PlayerInfo playerInfo, Action<bool, LoginData, PlayerInfo> callback)
        {
            AccountInfo.SocialLoginBound = success;
            if (success && data != null)
            {
                SaveLogin(data, playerInfo, false);
            }

            callback(success, data, playerInfo);
        }

        private void InitializeFSM()
        {
            _fsm = new StateMachine.StateMachine("Login", this);

            _fsm.RegisterState(new StateLoadCredentials());
            _fsm.RegisterState(new StateCheckSocial());
            _fsm.RegisterState(new StateLogin());
            _fsm.RegisterState(new StateLoginFailed());
            _fsm.RegisterState(new StateSocialLogin());
            _fsm.RegisterState(new StateSocialLoginFailed());
            _fsm.RegisterState(new StateConnected());
            _fsm.RegisterState(new StateBan());

            // Example path: stored credentials load, Success leads to Login, and Success again to
            // Connected. If none load, Failure leads to CheckSocial, and Success there leads to
            // SocialLogin.
            _fsm.RegisterTransition(EAccountState.LoadCredentials, EEvents.Success, EAccountState.Login);
            _fsm.RegisterTransition(EAccountState.LoadCredentials, EEvents.Failure, EAccountState.CheckSocial);
            _fsm.RegisterTransition(EAccountState.Login, EEvents.Success, EAccountState.Connected);
            _fsm.RegisterTransition(EAccountState.Login, EEvents.Failure, EAccountState.LoginFailed);
            _fsm.RegisterTransition(EAccountState.Login, EEvents.Ban, EAccountState.Banned);
            _fsm.RegisterTransition(EAccountState.LoginFailed, EEvents.TryAgain, EAccountState.Login);
            _fsm.RegisterTransition(EAccountState.CheckSocial, EEvents.Failure, EAccountState.Login);
            _fsm.RegisterTransition(EAccountState.CheckSocial, EEvents.Success, EAccountState.SocialLogin);
            _fsm.RegisterTransition(EAccountState.SocialLogin, EEvents.Success, EAccountState.Connected);
            _fsm.RegisterTransition(EAccountState.SocialLogin, EEvents.Failure, EAccountState.SocialLoginFailed);
            _fsm.RegisterTransition(EAccountState.SocialLogin, EEvents.Ban, EAccountState.Banned);
            _fsm.RegisterTransition(EAccountState.SocialLoginFailed, EEvents.TryAgain, EAccountState.SocialLogin);
            _fsm.RegisterTransition(EAccountState.Connected, EEvents.Timeout, EAccountState.LoadCredentials);


            // Reset returns the machine to Uninitialized from every registered state except the
            // ban state, which has no Reset transition.
            _fsm.RegisterTransition(EAccountState.LoadCredentials, EEvents.Reset, EAccountState.Uninitialized);
            _fsm.RegisterTransition(EAccountState.Login, EEvents.Reset, EAccountState.Uninitialized);
            _fsm.RegisterTransition(EAccountState.LoginFailed, EEvents.Reset, EAccountState.Uninitialized);
            _fsm.RegisterTransition(EAccountState.CheckSocial, EEvents.Reset, EAccountState.Uninitialized);
            _fsm.RegisterTransition(EAccountState.SocialLogin, EEvents.Reset, EAccountState.Uninitialized);
            _fsm.RegisterTransition(EAccountState.SocialLoginFailed, EEvents.Reset, EAccountState.Uninitialized);
            _fsm.RegisterTransition(EAccountState.Connected, EEvents.Reset, EAccountState.Uninitialized);
        }

        private ISocialProfile GetSocialProfileImpl()
        {
            // The Google Play profile is the only implementation this method returns.
            return new SocialProfileGooglePlay();
        }

        /// <summary>
        /// AccountInfo is replaced every time, while a null playerInfo keeps the current one. The
        /// login is then written through the storage service, and the game is reset through the
        /// scene manager only when needsRestart is true.
        /// </summary>
        public void SaveLogin(LoginData login, PlayerInfo playerInfo, bool needsRestart = false)
        {
            AccountInfo = login;

            if (playerInfo != null)
                PlayerInfo = playerInfo;

            ServiceFactory.Instance.Resolve<IClientDataStorage>().AccountDataProvider.SaveLogin(login, null, null);
            
            if (needsRestart)
                ServiceFactory.Instance.Resolve<PepeSceneManager>().ResetGame();
        }
        public void Reset()
        {
            _fsm.TriggerEvent(new EvtReset());
        }
    }
}
