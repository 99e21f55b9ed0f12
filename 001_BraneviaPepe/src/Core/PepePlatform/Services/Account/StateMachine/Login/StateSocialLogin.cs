/*
 * Login variant that authenticates with the social profile's credentials instead of the login
 * data. Entry, waiting and result handling are inherited from StateLogin.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine.Login {
    using Branevia.Pepe.Core.PepePlatform.Services.Account.Services;

    public class StateSocialLogin : StateLogin {
        public StateSocialLogin() {  }

        public override EAccountState State { get { return EAccountState.SocialLogin; } }

        /// <summary>
        /// loginData is ignored here; the credentials come from accSystem.SocialProfile, so
        /// accSystem must not be null.
        /// </summary>
        public override void Login(LoginData loginData, AccountSystem accSystem) {
            AccountService accountService = new AccountService();

            accountService.SocialLogin(accSystem.SocialProfile.GetSocialCredentials(),
                                       (l, p, t) => { OnLoginSuccess(accSystem, l, p, t); },
                                       OnLoginFailed);
        }
    }
}
