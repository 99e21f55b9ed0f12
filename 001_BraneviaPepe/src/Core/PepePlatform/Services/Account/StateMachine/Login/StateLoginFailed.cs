/*
 * Marks failure of credential login as its own account state; it supplies only the state value.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine.Login {
    public class StateLoginFailed : BaseState {
        //------------------------------------------------------------------------------------------
        public override EAccountState State { get { return EAccountState.LoginFailed; } }
    }
}
