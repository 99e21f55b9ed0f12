namespace Branevia.Pepe.Common.FSM.Decorators.Base
{
    /// <summary>
    /// A state that wraps another: entering and leaving it enters and leaves the wrapped one.
    /// </summary>
    public abstract class StateDecorator : IState
    {
        protected readonly IState _state;

        protected StateDecorator(IState state = null)
        {
            _state = state;
        }

        public virtual void Enter()
        {
            if (_state != null)
            {
                _state.Enter();
            }
        }

        public virtual void Exit()
        {
            if (_state != null)
            {
                _state.Exit();
            }
        }
    }
}
