using Branevia.Pepe.Common.FSM.Decorators.Base;
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Common.FSM.Decorators
{
    /// <summary>
    /// Sets a view model property on entering the state and another value on leaving it, around the
    /// wrapped state.
    /// </summary>
    public class BindingStateDecorator<T> : StateDecorator
    {
        private readonly ViewModel.PropertyBinding<T> _binding;
        private readonly T _enterValue;
        private readonly T _exitValue;

        public BindingStateDecorator(ViewModel.PropertyBinding<T> binding, T enterValue, T exitValue, IState state = null)
            : base(state)
        {
            _binding = binding;
            _enterValue = enterValue;
            _exitValue = exitValue;
        }

        public override void Enter()
        {
            base.Enter();
            _binding.Value = _enterValue;
        }

        public override void Exit()
        {
            _binding.Value = _exitValue;
            base.Exit();
        }
    }
}
