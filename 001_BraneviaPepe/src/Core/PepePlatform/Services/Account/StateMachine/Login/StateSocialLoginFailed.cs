/*
 * Account state reached when social login fails; it supplies only its state value.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine.Login {
    public class StateSocialLoginFailed : BaseState {
        //------------------------------------------------------------------------------------------
        public override EAccountState State { get { return EAccountState.SocialLoginFailed; } }
    }
}
