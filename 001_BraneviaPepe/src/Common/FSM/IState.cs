/*
 * A state machine state with Enter and Exit hooks.
 */
namespace Branevia.Pepe.Common.FSM
{
    public interface IState
    {
        void Enter();
        void Exit();
    }
}
