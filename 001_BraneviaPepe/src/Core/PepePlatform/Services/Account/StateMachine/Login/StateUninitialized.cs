/*
 * Starting state of every account state machine; it supplies only the Uninitialized value.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine.Login {
    public class StateUninitialized : BaseState {

        //------------------------------------------------------------------------------------------
        public override EAccountState State { get { return EAccountState.Uninitialized; } }
    }
}
