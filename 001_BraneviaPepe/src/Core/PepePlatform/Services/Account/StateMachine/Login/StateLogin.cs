/*
 * Runs the credential login step of the account state machine. On entry it builds or reuses the
 * login data, waits for the device service to finish initializing, then asks the account service
 * to log in. The service result becomes a success, ban or failure event. _loginData carries the
 * credentials across a TryAgain entry and is cleared after a successful login. Subclasses change
 * only how Login calls the service.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine.Login {
    using System.Collections;
    using Branevia.Pepe.Core.PepePlatform.Services.Account.Services;
    using Branevia.Pepe.Core.PepePlatform.Services.UserDevice.Services;
    using Branevia.Util;
    using Frictionless;
    using global::Pepe.Client.Services;
    using global::Pepe.Client.Services.Transport.error;

    public class StateLogin : BaseState {
        /// <summary>
        /// Credentials from the last entry that was not a retry; reused when the state is entered
        /// again through TryAgain.
        /// </summary>
        private LoginData _loginData;

        //------------------------------------------------------------------------------------------
        public StateLogin() {
        }

        //------------------------------------------------------------------------------------------
        public override EAccountState State { get { return EAccountState.Login; } }

        //------------------------------------------------------------------------------------------
        public override IEnumerator OnEnterState(object ctx, BaseEvent evt) {
            // A TryAgain event keeps the previous credentials instead of reading the event
            // parameters. Missing keys leave their values null, and non-string values also become
            // null through as. Convert.ToBoolean turns a null flag into false.
            if (evt.Event != EEvents.TryAgain) {
                evt.Parameter.TryGetValue("Login", out object login);
                evt.Parameter.TryGetValue("Owner", out object owner);
                evt.Parameter.TryGetValue("Password", out object password);
                evt.Parameter.TryGetValue("SocialLoginBound", out object socialLoginBound);

                _loginData = new LoginData {
                    Login = login as string,
                    Owner = owner as string,
                    Password = password as string,
                    SocialLoginBound = System.Convert.ToBoolean(socialLoginBound)
                };
            }

            DeviceService devService = ServiceFactory.Instance.Resolve<DeviceService>();
            // Each yield suspends the coroutine for one frame, so the login is put off until the
            // device service reports Initialized.
            while (!devService.Initialized) {
                yield return null;
            }

            Login(_loginData, ctx as AccountSystem);
        }

        //------------------------------------------------------------------------------------------
        public virtual void Login(LoginData loginData, AccountSystem accSystem) {
            AccountService accountService = new AccountService();

            accountService.Login(loginData, (l, p, t) => { OnLoginSuccess(accSystem, l, p, t); },
                                 OnLoginFailed);
        }

        //------------------------------------------------------------------------------------------
        protected void OnLoginSuccess(AccountSystem accountSystem, LoginData login, PlayerInfo playerInfo,
                                      string token) {
            // Stores the login, player info and access token before EvtSuccess is raised.
            accountSystem.SaveLogin(login, playerInfo);
            PepePlatformFacade.Instance().AccessToken = token;

            _loginData = null;

            TriggerEvent(new EvtSuccess());
        }

        //------------------------------------------------------------------------------------------
        protected bool OnLoginFailed(TECustomErrorType customErrorType) {
            // Banned, beta and locked accounts raise EvtBan and return false; every other error
            // type raises EvtFailure and returns true.
            if (customErrorType == TECustomErrorType.ACCOUNT_IS_BANNED || customErrorType == TECustomErrorType.ACCOUNT_IS_BETA ||
                customErrorType == TECustomErrorType.ACCOUNT_IS_LOCKED) {
                TriggerEvent(new EvtBan());
                return false;
            }

            TriggerEvent(new EvtFailure());
            return true;
        }
    }
}
