/*
 * Base for buttons driven by a state machine. Each visible and invisible state is wrapped so that
 * it drives IsButtonVisible. Click forwards to the current state if that state is an IButtonState.
 */
using Branevia.Pepe.Common.FSM;
using Branevia.Pepe.Common.FSM.Decorators;
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Business.UI.Buttons.Base {
    public abstract class FSMButtonViewModel : FSMViewModel {
        public PropertyBinding<bool> IsButtonVisible;

        protected IState _visibleState;
        protected IState _invisibleState;

        protected override void InitializeStates() {
            base.InitializeStates();

            // Each decorator wraps whatever the field held after base.InitializeStates.
            _visibleState = new BindingStateDecorator<bool>(IsButtonVisible,
                true, false, _visibleState);
            _invisibleState = new BindingStateDecorator<bool>(IsButtonVisible,
                false, true, _invisibleState);
        }

        /// <summary>
        /// Does nothing when the current state is not an IButtonState.
        /// </summary>
        public void Click() {
            (_fsm.CurrentState as IButtonState)?.Click();
        }
    }
}
